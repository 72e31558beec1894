/*
 * Registers a date and time library for scripts. Setup pairs each script-visible name with a host
 * signature, a deferred factory and a documentation string. Each factory ignores its argument and
 * passes the prebuilt signature to the injected implementation, so what a name resolves to depends
 * on that implementation; the design-time one returns the function type built from the signature.
 * The signatures cover constructors, differences, HH:MM text helpers, field getters, arithmetic
 * and zone conversion, with dates typed as Tau.DateTime and every numeric part as Tau.Number. No
 * types or nested modules are exposed.
 */
using Engine.Scripting2.Typing;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Engine.Scripting2.Lib.Modules.DateTime;

public class DateTimeModule<T>
    : FunctionLibrary<T>
        , IModule<T>
{
    /// <summary>
    /// Supplies the value behind every registered name. The factories read this field when they
    /// run, not while Setup builds the table.
    /// </summary>
    private readonly IDateTimeModuleImplementation<T> _impl;
    /// <summary>
    /// Setup runs inside the constructor, so the function table and its documentation are complete
    /// once construction returns.
    /// </summary>
    public DateTimeModule(IDateTimeModuleImplementation<T> impl)
    {
        _impl = impl;
        Setup();

    }

    private void Setup()
    {
        // isValidDate takes Tau.Any rather than Tau.DateTime, so the parameter accepts a value of
        // any type and the result is a boolean.
        var isValidDate = HostFunctionSignature.UnaryNonSelf(
            "date",
            Tau.Any,
            Tau.Boolean);
        Functions.Add("isValidDate", (isValidDate, _ => _impl.IsValidDate(isValidDate)));
        this.AddDocumentation("isValidDate", "Checks if the provided value is a valid date.");

        // Only year, month and day are taken, and all three are plain Tau.Number, so the signature
        // itself places no limit on their ranges.
        var createDate = HostFunctionSignature.TernaryNonSelf(
            "year",
            Tau.Number,
            "month",
            Tau.Number,
            "day",
            Tau.Number,
            Tau.DateTime);
        Functions.Add("createDate", (createDate, _ => _impl.CreateDate(createDate)));
        this.AddDocumentation("createDate", "Creates a date from the given year, month, and day.");

        // The trailing count, 6, equals the number of listed name and type pairs; setTime below
        // follows the same pattern with 4 pairs.
        var createDateAndTime = HostFunctionSignature.NAryNonself(
            [
                ("year", Tau.Number),
                ("month", Tau.Number),
                ("day", Tau.Number),
                ("hour", Tau.Number),
                ("minute", Tau.Number),
                ("second", Tau.Number),
            ],
            6,
            Tau.DateTime);
        Functions.Add("createDateAndTime", (createDateAndTime, _ => _impl.CreateDateAndTime(createDateAndTime)));
        this.AddDocumentation("createDateAndTime", "Creates a date and time from the given year, month, day, hour, minute, and second.");

        // Both difference functions take the dates in fromDate, toDate order and return a plain
        // Number. Which sign a reversed pair yields is left to the implementation.
        var differenceInDays = HostFunctionSignature.BinaryNonSelf(
            "fromDate",
            Tau.DateTime,
            "toDate",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("differenceInDays", (differenceInDays, _ => _impl.DifferenceInDays(differenceInDays)));
        this.AddDocumentation("differenceInDays", "Calculates the difference in days between two dates.");
        var differenceInSeconds = HostFunctionSignature.BinaryNonSelf(
            "fromDate",
            Tau.DateTime,
            "toDate",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("differenceInSeconds", (differenceInSeconds, _ => _impl.DifferenceInSeconds(differenceInSeconds)));
        this.AddDocumentation("differenceInSeconds", "Calculates the difference in seconds between two dates.");

        // The date comes first, followed by hour, minute and second; year, month and day have no
        // parameters here.
        var setTime = HostFunctionSignature.NAryNonself(
            [
                ("date", Tau.DateTime),
                ("hour", Tau.Number),
                ("minute", Tau.Number),
                ("second", Tau.Number),
            ],
            4,
            Tau.DateTime);
        Functions.Add("setTime", (setTime, _ => _impl.SetTime(setTime)));
        this.AddDocumentation("setTime", "Sets the time (hour, minute, second) of the given date.");
        // The HH:MM helpers convert between a date and text. createHHMMText goes from DateTime to
        // Text, and the two getters below read a Number back out of Text, so the signature does
        // not check their input against the format.
        var createHHMMText = HostFunctionSignature.UnaryNonSelf(
            "date",
            Tau.DateTime,
            Tau.Text);
        Functions.Add("createHHMMText", (createHHMMText, _ => _impl.CreateHHMMText(createHHMMText)));
        this.AddDocumentation("createHHMMText", "Creates a HH:MM formatted text from the given date.");

        var getHourFromHHMMText = HostFunctionSignature.UnaryNonSelf(
            "text",
            Tau.Text,
            Tau.Number);
        Functions.Add("getHourFromHHMMText", (getHourFromHHMMText, _ => _impl.GetHourFromHHMMText(getHourFromHHMMText)));
        this.AddDocumentation("getHourFromHHMMText", "Extracts the hour from a HH:MM formatted text.");
        var getMinutesFromHHMMText = HostFunctionSignature.UnaryNonSelf(
            "text",
            Tau.Text,
            Tau.Number);
        // Scripts call this function by the key string getMinuteFromHHMMText, singular, while the
        // local and the implementation method say Minutes. The key, not the C# names, is what
        // scripts depend on.
        Functions.Add("getMinuteFromHHMMText", (getMinutesFromHHMMText, _ => _impl.GetMinutesFromHHMMText(getMinutesFromHHMMText)));
        this.AddDocumentation("getMinuteFromHHMMText", "Extracts the minutes from a HH:MM formatted text.");

        // From here on, the single-date getters, the add functions and the conversions are built
        // with the Self variants of the signature factory. The constructors and helpers above use
        // the NonSelf variants instead.
        var getYear = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("getYear", (getYear, _ => _impl.GetYear(getYear)));
        this.AddDocumentation("getYear", "Extracts the year from the given date.");

        var getMonth = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("getMonth", (getMonth, _ => _impl.GetMonth(getMonth)));
        this.AddDocumentation("getMonth", "Extracts the month (1-12) from the given date.");

        var getDayOfMonth = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("getDayOfMonth", (getDayOfMonth, _ => _impl.GetDayOfMonth(getDayOfMonth)));
        this.AddDocumentation("getDayOfMonth", "Extracts the day of the month (1-31) from the given date.");

        // The return type is a union of seven lowercase text literals rather than Text, so callers
        // are typed against exactly these names. The documentation string states that they do not
        // vary with language settings.
        var getDayOfWeek = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Union(
                Tau.TextLiteral("sunday"),
                Tau.TextLiteral("monday"),
                Tau.TextLiteral("tuesday"),
                Tau.TextLiteral("wednesday"),
                Tau.TextLiteral("thursday"),
                Tau.TextLiteral("friday"),
                Tau.TextLiteral("saturday")));
        Functions.Add("getDayOfWeek", (getDayOfWeek, _ => _impl.GetDayOfWeek(getDayOfWeek)));
        this.AddDocumentation("getDayOfWeek", "Extracts the day of the week from the given date as a text literal with value 'sunday', 'monday', etc. Not dependent on language settings.");

        var getHour = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("getHour", (getHour, _ => _impl.GetHour(getHour)));
        this.AddDocumentation("getHour", "Extracts the hour (0-23) from the given date.");
        var getMinute = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("getMinute", (getMinute, _ => _impl.GetMinute(getMinute)));
        this.AddDocumentation("getMinute", "Extracts the minute (0-59) from the given date.");
        var getSecond = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("getSecond", (getSecond, _ => _impl.GetSecond(getSecond)));
        this.AddDocumentation("getSecond", "Extracts the second (0-59) from the given date.");
        // The local is named getTimeZoneOffset, but the script key is getTimeOffset. The
        // documentation describes the value as minutes from UTC, typed as a Number.
        var getTimeZoneOffset = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.Number);
        Functions.Add("getTimeOffset", (getTimeZoneOffset, _ => _impl.GetTimeOffset(getTimeZoneOffset)));
        this.AddDocumentation("getTimeOffset", "Extracts the time zone offset in minutes from UTC for the given date.");

        // Each add function takes the date and a Number amount and returns a DateTime. The
        // documentation strings describe the result as a new date, not a change to the argument.
        var addYears = HostFunctionSignature.BinarySelf(
            "date",
            Tau.DateTime,
            "years",
            Tau.Number,
            Tau.DateTime);
        Functions.Add("addYears", (addYears, _ => _impl.AddYears(addYears)));
        this.AddDocumentation("addYears", "Returns a new date with the specified number of years added.");
        var addMonths = HostFunctionSignature.BinarySelf(
            "date",
            Tau.DateTime,
            "months",
            Tau.Number,
            Tau.DateTime);
        Functions.Add("addMonths", (addMonths, _ => _impl.AddMonths(addMonths)));
        this.AddDocumentation("addMonths", "Returns a new date with the specified number of months added.");

        var addDays = HostFunctionSignature.BinarySelf(
            "date",
            Tau.DateTime,
            "days",
            Tau.Number,
            Tau.DateTime);
        Functions.Add("addDays", (addDays, _ => _impl.AddDays(addDays)));
        this.AddDocumentation("addDays", "Returns a new date with the specified number of days added.");
        var addHours = HostFunctionSignature.BinarySelf(
            "date",
            Tau.DateTime,
            "hours",
            Tau.Number,
            Tau.DateTime);
        Functions.Add("addHours", (addHours, _ => _impl.AddHours(addHours)));
        this.AddDocumentation("addHours", "Returns a new date with the specified number of hours added.");

        var addMinutes = HostFunctionSignature.BinarySelf(
            "date",
            Tau.DateTime,
            "minutes",
            Tau.Number,
            Tau.DateTime);
        Functions.Add("addMinutes", (addMinutes, _ => _impl.AddMinutes(addMinutes)));
        this.AddDocumentation("addMinutes", "Returns a new date with the specified number of minutes added.");

        var addSeconds = HostFunctionSignature.BinarySelf(
            "date",
            Tau.DateTime,
            "seconds",
            Tau.Number,
            Tau.DateTime);
        Functions.Add("addSeconds", (addSeconds, _ => _impl.AddSeconds(addSeconds)));
        this.AddDocumentation("addSeconds", "Returns a new date with the specified number of seconds added.");

        // toUTC and toLocal share one shape, DateTime to DateTime, so the signature cannot show
        // whether a value is already in UTC. Per its documentation, toLocal uses the system time
        // zone.
        var toUtc = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.DateTime);
        Functions.Add("toUTC", (toUtc, _ => _impl.ToUtc(toUtc)));
        this.AddDocumentation("toUTC", "Converts the given date to Coordinated Universal Time (UTC).");

        var toLocal = HostFunctionSignature.UnarySelf(
            "date",
            Tau.DateTime,
            Tau.DateTime);
        Functions.Add("toLocal", (toLocal, _ => _impl.ToLocal(toLocal)));
        this.AddDocumentation("toLocal", "Converts the given UTC date to local time based on the system's time zone.");
    }

    /// <summary>
    /// The module defines no type constructors and no nested modules, so both environments are the
    /// shared empty instance.
    /// </summary>
    public IEnvironment<TypeConstructor> Types
        => EmptyEnvironment<TypeConstructor>.Instance;

    /// <summary>
    /// Environment returns the module itself, so name lookups go through the table that Setup
    /// filled.
    /// </summary>
    public IEnvironment<T> Environment => this;
    public IEnvironment<IModule<T>> Modules
        => EmptyEnvironment<IModule<T>>.Instance;

    /// <summary>
    /// Built from Modules, which is empty here, so this also yields no type containers.
    /// </summary>
    public IEnvironment<ITypeContainer> TypeContainers => this.Modules.Select(m => (ITypeContainer)m);
}
/// <summary>
/// Every method wraps the given signature in Tau.Function and does nothing else. Each script name
/// therefore resolves to its function type, and no date arithmetic is performed.
/// </summary>
internal class DesignTimeDateTimeModule
    : IDateTimeModuleImplementation<Tau>
{

    public Tau IsValidDate(IFunctionSignature signature) => Tau.Function(signature);
    public Tau CreateDate(IFunctionSignature signature) => Tau.Function(signature);
    public Tau CreateDateAndTime(IFunctionSignature signature) => Tau.Function(signature);
    public Tau DifferenceInDays(IFunctionSignature signature) => Tau.Function(signature);
    public Tau DifferenceInSeconds(IFunctionSignature signature) => Tau.Function(signature);
    public Tau SetTime(IFunctionSignature signature) => Tau.Function(signature);
    public Tau CreateHHMMText(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetHourFromHHMMText(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetMinutesFromHHMMText(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetYear(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetMonth(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetDayOfMonth(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetDayOfWeek(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetHour(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetMinute(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetSecond(IFunctionSignature signature) => Tau.Function(signature);
    public Tau AddYears(IFunctionSignature signature) => Tau.Function(signature);
    public Tau AddMonths(IFunctionSignature signature) => Tau.Function(signature);
    public Tau AddDays(IFunctionSignature signature) => Tau.Function(signature);
    public Tau AddHours(IFunctionSignature signature) => Tau.Function(signature);
    public Tau AddMinutes(IFunctionSignature signature) => Tau.Function(signature);
    public Tau AddSeconds(IFunctionSignature signature) => Tau.Function(signature);
    public Tau ToUtc(IFunctionSignature signature) => Tau.Function(signature);
    public Tau ToLocal(IFunctionSignature signature) => Tau.Function(signature);
    public Tau GetTimeOffset(IFunctionSignature signature) => Tau.Function(signature);
}
