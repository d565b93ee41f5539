/// <summary>
/// Payment states for an in-app purchase, fixed at 0 to 2.
/// </summary>
public enum IAPState {
    Completed = 0,
    PaymentError = 1,
    Receipt_Exists = 2
}
