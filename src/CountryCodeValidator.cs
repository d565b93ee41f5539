/// <summary>
/// Returns true only for integers listed in a fixed switch and false for everything else.
/// </summary>
public static class CountryCodeValidator
{
    /// <summary>
    /// Validity is membership alone; zero, negative values and any unlisted number return false.
    /// </summary>
    public static bool IsCountryCodeValid(int code)
    {
        switch (code)
        {
            // C# has no octal literals, so a leading zero is ignored. 012 matches 12 and 002
            // matches 2. The listing order has no effect, because every label shares one body, and
            // the compiler rejects a repeated label.
            case 012:
            case 032:
            case 051:
            case 036:
            case 040:
            case 031:
            case 048:
            case 050:
            case 112:
            case 056:
            case 068:
            case 070:
            case 076:
            case 100:
            case 116:
            case 124:
            case 152:
            case 156:
            case 170:
            case 188:
            case 191:
            case 203:
            case 208:
            case 214:
            case 218:
            case 818:
            case 222:
            case 233:
            case 246:
            case 250:
            case 276:
            case 288:
            case 300:
            case 320:
            case 340:
            case 344:
            case 348:
            case 352:
            case 356:
            case 360:
            case 364:
            case 368:
            case 372:
            case 376:
            case 380:
            case 388:
            case 392:
            case 400:
            case 398:
            case 404:
            case 414:
            case 417:
            case 428:
            case 422:
            case 440:
            case 807:
            case 458:
            case 484:
            case 498:
            case 504:
            case 524:
            case 528:
            case 999:
            case 554:
            case 566:
            case 578:
            case 512:
            case 586:
            case 275:
            case 591:
            case 600:
            case 604:
            case 608:
            case 002:
            case 616:
            case 620:
            case 630:
            case 634:
            case 642:
            case 643:
            case 682:
            case 688:
            case 702:
            case 703:
            case 705:
            case 710:
            case 410:
            case 724:
            case 144:
            case 752:
            case 756:
            case 158:
            case 834:
            case 764:
            case 780:
            case 788:
            case 792:
            case 784:
            case 804:
            case 826:
            case 858:
            case 840:
            case 860:
            case 862:
            case 704:
            case 887:
                {
                    return true;
                }
            // Reached for any code not listed above.
            default:
                {
                    return false; // by default, country code not supported
                }
        }
    }
}
