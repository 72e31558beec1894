/*
 * Declares date and time functions as members that each map a function signature to a TImpl. They
 * cover validation and creation, reading components, adding amounts and differences, setting time,
 * HHMM text handling, and UTC or local conversion. No date logic lives here; the implementer
 * decides what each TImpl does.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.DateTime;

public interface IDateTimeModuleImplementation<out TImpl>
{
    TImpl IsValidDate(IFunctionSignature signature);
    TImpl CreateDate(IFunctionSignature signature);
    TImpl CreateDateAndTime(IFunctionSignature signature);

    TImpl GetYear(IFunctionSignature signature);
    TImpl GetMonth(IFunctionSignature signature);
    TImpl GetDayOfMonth(IFunctionSignature signature);
    TImpl GetDayOfWeek(IFunctionSignature signature);
    TImpl GetHour(IFunctionSignature signature);
    TImpl GetMinute(IFunctionSignature signature);
    TImpl GetSecond(IFunctionSignature signature);

    /// <summary>
    /// The Add members share the getters' shape: signature in, TImpl out, no arithmetic here.
    /// </summary>
    TImpl AddYears(IFunctionSignature signature);
    TImpl AddMonths(IFunctionSignature signature);
    TImpl AddDays(IFunctionSignature signature);
    TImpl AddHours(IFunctionSignature signature);
    TImpl AddMinutes(IFunctionSignature signature);
    TImpl AddSeconds(IFunctionSignature signature);
    TImpl DifferenceInDays(IFunctionSignature signature);
    TImpl DifferenceInSeconds(IFunctionSignature signature);
    TImpl SetTime(IFunctionSignature signature);
    TImpl CreateHHMMText(IFunctionSignature signature);
    TImpl GetHourFromHHMMText(IFunctionSignature signature);
    TImpl GetMinutesFromHHMMText(IFunctionSignature signature);
    TImpl ToUtc(IFunctionSignature signature);
    TImpl ToLocal(IFunctionSignature signature);
    TImpl GetTimeOffset(IFunctionSignature signature);
}
