/*
 * Exposes date and time functions to scripts. Each public method takes a function signature and
 * returns a FunctionValue, built by passing a private static implementation to
 * HostedLibraryImplementer.Implement. The implementations convert their script arguments through
 * two shared helpers at the end of the class. These return a DateTimeOffset or a decimal, or throw
 * FunctionException naming the argument's type. Results go back as DateTimeValue, number or text
 * values. Integer parts come from casting decimals to int, which truncates toward zero, while the
 * Add functions for days and smaller units keep fractions. The class has no fields, so no state
 * carries over between calls.
 */
using Engine.Scripting2.Lib.Modules.DateTime;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

internal class RuntimeDateTimeModule : IDateTimeModuleImplementation<Value>
{
    /// <summary>
    /// Uses the same Coerce.AsDateTime check as ToDateTimeOrThrow, so True here means the functions
    /// below that take a date argument will accept this value. The converted date is discarded.
    /// </summary>
    private static Value IsValidDateImpl(Value value)
    {
        if (!Coerce.AsDateTime(value, out _)) return Value.False;
        return Value.True;
    }

    /// <summary>
    /// Implement receives the method cast to an explicit Func type, which fixes the parameter and
    /// result shape it wraps. This one is synchronous and returns Value directly, unlike the
    /// ValueTask-returning implementations below.
    /// </summary>
    public Value IsValidDate(IFunctionSignature signature) =>
        new FunctionValue(HostedLibraryImplementer.Implement((Func<Value, Value>) IsValidDateImpl, signature));

    private static async ValueTask<Value> CreateDateImpl(Value year, Value month, Value day)
    {
        // Arguments are converted in order, so when several are non-numeric the error names the
        // type of the first one, starting with the year.
        var yearInput = await ToNumberOrThrow(year);
        var monthInput = await ToNumberOrThrow(month);
        var dayInput = await ToNumberOrThrow(day);
        // The casts truncate toward zero (2024.9 becomes 2024) and throw OverflowException outside
        // int range. The DateTime constructor throws ArgumentOutOfRangeException for an impossible
        // date such as month 13 or 30 February. The result is midnight, marked as local time.
        return new DateTimeValue(new DateTime((int) yearInput, (int) monthInput, (int) dayInput, 0, 0, 0, DateTimeKind.Local));
    }

    public Value CreateDate(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, Value, ValueTask<Value>>) CreateDateImpl, signature));

    private static async ValueTask<Value> CreateDateAndTimeImpl(Value year, Value month, Value day, Value hour, Value minute, Value second)
    {
        var yearInput = await ToNumberOrThrow(year);
        var monthInput = await ToNumberOrThrow(month);
        var dayInput = await ToNumberOrThrow(day);
        var hourInput = await ToNumberOrThrow(hour);
        var minuteInput = await ToNumberOrThrow(minute);
        var secondInput = await ToNumberOrThrow(second);

        // Both the int casts and the constructor sit inside the try. Overflowing numbers and
        // impossible parts such as hour 24 or 31 April therefore all surface as the same
        // FunctionException, and the underlying exception is dropped.
        try
        {
            return new DateTimeValue(new DateTime((int) yearInput, (int) monthInput, (int) dayInput, (int) hourInput, (int) minuteInput, (int) secondInput, DateTimeKind.Local));
        }
        catch
        {
            throw new FunctionException("Couldn't parse given input to date");
        }
    }

    public Value CreateDateAndTime(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement(
            (Func<Value, Value, Value, Value, Value, Value, ValueTask<Value>>) CreateDateAndTimeImpl, signature));

    private static async ValueTask<Value> DifferenceInDaysImpl(Value fromDate, Value toDate)
    {
        var from = await ToDateTimeOrThrow(fromDate);
        var to = await ToDateTimeOrThrow(toDate);
        // Subtracting DateTimeOffset values compares instants, so differing offsets are accounted
        // for. The result is fractional and signed: from 1 March 00:00 to 2 March 12:00 gives 1.5,
        // and swapping the arguments gives -1.5.
        return Value.CreateNumber((decimal) to.Subtract(from).TotalDays);
    }

    public Value DifferenceInDays(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) DifferenceInDaysImpl, signature));

    private static async ValueTask<Value> DifferenceInSecondsImpl(Value fromDate, Value toDate)
    {
        var from = await ToDateTimeOrThrow(fromDate);
        var to = await ToDateTimeOrThrow(toDate);
        // Same signed instant difference, in seconds. One day and six hours apart gives 108000,
        // and sub-second parts appear as decimals.
        return Value.CreateNumber((decimal) to.Subtract(from).TotalSeconds);
    }

    public Value DifferenceInSeconds(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) DifferenceInSecondsImpl, signature));

    private static async ValueTask<Value> SetTimeImpl(Value date, Value hours, Value minutes, Value seconds)
    {
        var dateValue = await ToDateTimeOrThrow(date);
        var hoursValue = await ToNumberOrThrow(hours);
        var minutesValue = await ToNumberOrThrow(minutes);
        var secondsValue = await ToNumberOrThrow(seconds);

        // Rebuilds the value from the date's own year, month, day and offset, so the calendar date
        // and zone stay and only the clock time changes. Fractions and milliseconds are lost:
        // 14:30:45.5 set to 9.75, 0, 0 becomes 09:00:00. Hours above 23, or minutes or seconds
        // above 59, make the constructor throw ArgumentOutOfRangeException.
        return new DateTimeValue(new DateTimeOffset(dateValue.Year, dateValue.Month, dateValue.Day, (int) hoursValue,
            (int) minutesValue, (int) secondsValue, dateValue.Offset));
    }

    public Value SetTime(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, Value, Value, ValueTask<Value>>) SetTimeImpl, signature));

    private static async ValueTask<Value> CreateHHMMTextImpl(Value date)
    {
        var dateValue = await ToDateTimeOrThrow(date);
        // Hour and Minute are the clock time in the value's own offset, padded to two digits: 7:05
        // gives 07:05 and 23:40 gives 23:40.
        return Value.CreateText(dateValue.Hour.ToString("00") + ":" + dateValue.Minute.ToString("00"));
    }

    public Value CreateHHMMText(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) CreateHHMMTextImpl, signature));

    private static async ValueTask<Value> GetHourFromHHMMTextImpl(Value time)
    {
        // The argument must pass the datetime conversion. The result is the 0 to 23 clock hour in
        // the value's own offset.
        var timeValue = await ToDateTimeOrThrow(time);
        return Value.CreateNumber(timeValue.Hour);
    }

    public Value GetHourFromHHMMText(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetHourFromHHMMTextImpl, signature));

    private static async ValueTask<Value> GetMinutesFromHHMMTextImpl(Value time)
    {
        // Returns the 0 to 59 minute of the converted value, read in its own offset like the hour
        // above.
        var timeValue = await ToDateTimeOrThrow(time);
        return Value.CreateNumber(timeValue.Minute);
    }

    public Value GetMinutesFromHHMMText(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetMinutesFromHHMMTextImpl, signature));

    private static async ValueTask<Value> ToUtcImpl(Value time)
    {
        var dateValue = await ToDateTimeOrThrow(time);
        // DateTimeOffset.ToUniversalTime keeps the instant and sets the offset to zero, so 10:00
        // at +02:00 becomes 08:00 at +00:00.
        return new DateTimeValue(dateValue.ToUniversalTime());
    }

    public Value ToUtc(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) ToUtcImpl, signature));

    private static async ValueTask<Value> ToLocalImpl(Value time)
    {
        var dateValue = await ToDateTimeOrThrow(time);
        // ToLocalTime keeps the instant and moves it to the host machine's time zone offset. That
        // offset can differ from one date to another because of daylight saving.
        return new DateTimeValue(dateValue.ToLocalTime());
    }

    public Value ToLocal(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) ToLocalImpl, signature));

    private static async ValueTask<Value> GetTimeOffsetImpl(Value time)
    {
        var dateValue = await ToDateTimeOrThrow(time);
        // Returns the offset in hours as a decimal, so +05:30 gives 5.5 and -03:00 gives -3.
        return Value.CreateNumber((decimal) dateValue.Offset.TotalHours);
    }

    public Value GetTimeOffset(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetTimeOffsetImpl, signature));

    private static async ValueTask<Value> GetYearImpl(Value value)
    {
        var date = await ToDateTimeOrThrow(value);
        return Value.CreateNumber(date.Year);
    }

    public Value GetYear(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetYearImpl, signature));

    private static async ValueTask<Value> GetMonthImpl(Value value)
    {
        var date = await ToDateTimeOrThrow(value);
        return Value.CreateNumber(date.Month);
    }

    public Value GetMonth(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetMonthImpl, signature));

    private static async ValueTask<Value> GetDayOfMonthImpl(Value value)
    {
        var date = await ToDateTimeOrThrow(value);
        return Value.CreateNumber(date.Day);
    }

    public Value GetDayOfMonth(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetDayOfMonthImpl, signature));

    private static async ValueTask<Value> GetDayOfWeekImpl(Value value)
    {
        var date = await ToDateTimeOrThrow(value);
        // Returns the DayOfWeek enum name in lower case as text, from monday to sunday, rather
        // than a number.
        return Value.CreateText(date.DayOfWeek.ToString().ToLower());
    }

    public Value GetDayOfWeek(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetDayOfWeekImpl, signature));

    private static async ValueTask<Value> GetHourImpl(Value value)
    {
        var date = await ToDateTimeOrThrow(value);
        return Value.CreateNumber(date.Hour);
    }

    public Value GetHour(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetHourImpl, signature));

    private static async ValueTask<Value> GetMinuteImpl(Value value)
    {
        var date = await ToDateTimeOrThrow(value);
        return Value.CreateNumber(date.Minute);
    }

    public Value GetMinute(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetMinuteImpl, signature));

    private static async ValueTask<Value> GetSecondImpl(Value value)
    {
        var date = await ToDateTimeOrThrow(value);
        return Value.CreateNumber(date.Second);
    }

    public Value GetSecond(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) GetSecondImpl, signature));

    private static async ValueTask<Value> AddYearsImpl(Value value, Value yearValue)
    {
        var date = await ToDateTimeOrThrow(value);
        var years = await ToNumberOrThrow(yearValue);
        // AddYears takes an int, so fractions are truncated and 1.9 adds one year. 29 February
        // plus one year lands on 28 February.
        return new DateTimeValue(date.AddYears((int) years));
    }

    public Value AddYears(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) AddYearsImpl, signature));

    private static async ValueTask<Value> AddMonthsImpl(Value value, Value monthValue)
    {
        var date = await ToDateTimeOrThrow(value);
        var months = await ToNumberOrThrow(monthValue);
        // Month counts are truncated too, and the day is clamped to the target month's length, so
        // 31 January plus one month gives the last day of February.
        return new DateTimeValue(date.AddMonths((int) months));
    }

    public Value AddMonths(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) AddMonthsImpl, signature));

    private static async ValueTask<Value> AddDaysImpl(Value value, Value dayValue)
    {
        var date = await ToDateTimeOrThrow(value);
        var days = await ToNumberOrThrow(dayValue);
        // Days and the smaller units below pass a double, so fractions count: 1.5 days adds 36
        // hours, and -0.25 days subtracts 6 hours.
        return new DateTimeValue(date.AddDays((double) days));
    }

    public Value AddDays(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) AddDaysImpl, signature));

    private static async ValueTask<Value> AddHoursImpl(Value value, Value hourValue)
    {
        var date = await ToDateTimeOrThrow(value);
        var hours = await ToNumberOrThrow(hourValue);
        // Fractional hours are kept, so 2.5 adds two hours and thirty minutes.
        return new DateTimeValue(date.AddHours((double) hours));
    }

    public Value AddHours(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) AddHoursImpl, signature));

    private static async ValueTask<Value> AddMinutesImpl(Value value, Value minuteValue)
    {
        var date = await ToDateTimeOrThrow(value);
        var minutes = await ToNumberOrThrow(minuteValue);
        return new DateTimeValue(date.AddMinutes((double) minutes));
    }

    public Value AddMinutes(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) AddMinutesImpl, signature));

    private static async ValueTask<Value> AddSecondsImpl(Value value, Value secondValue)
    {
        var date = await ToDateTimeOrThrow(value);
        var seconds = await ToNumberOrThrow(secondValue);
        return new DateTimeValue(date.AddSeconds((double) seconds));
    }

    public Value AddSeconds(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, Value, ValueTask<Value>>) AddSecondsImpl, signature));

    /// <summary>
    /// Conversion is tried first. Only when it fails is the value's type awaited, and its name goes
    /// into the FunctionException message, so the async step runs only on the error path.
    /// </summary>
    private static async ValueTask<DateTimeOffset> ToDateTimeOrThrow(Value value)
    {
        if (Coerce.AsDateTime(value, out var x)) return x;

        var type = await value.ToType();

        throw new FunctionException("Value of type " + type.Name + " cannot be converted to datetime");
    }

    private static async ValueTask<decimal> ToNumberOrThrow(Value value)
    {
        // Numbers come back as decimal, and each caller applies the int or double cast that its
        // target API needs.
        if (Coerce.AsNumber(value, out var x)) return x;

        var type = await value.ToType();

        throw new FunctionException("Value of type " + type.Name + " cannot be converted to number");
    }
}
