/*
 * Kinds of logic action; None is first, so it is the default value.
 */
namespace BelvoTec.Studio.Models;

public enum LogicActionType
{
    None,
    Activate,
    Delayed,
    Pulse,
    Reset,
    FireAlarm,
    GeneralAlarm,
    SecurityAlarm,
    Disable
}
