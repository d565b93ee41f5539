using UnityEngine;

/// <summary>
/// Callback shape raised with the data of a triggered tutorial bot.
/// </summary>
public delegate void TutorialBotTriggeredEvent(TutorialBotData data);
