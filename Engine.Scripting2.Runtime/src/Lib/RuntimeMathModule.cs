/*
 * Exposes numeric functions to scripts: trigonometric, hyperbolic, absolute value, exponential,
 * square root and degree/radian conversion. Each public member takes the IFunctionSignature it is
 * asked for, passes a private static Impl and that signature to
 * HostedLibraryImplementer.Implement, and wraps the result in a FunctionValue. Each Impl coerces
 * its single argument to a decimal, falling back to 0 when coercion yields no number. It then
 * computes in double through System.Math and casts back to decimal for Value.CreateNumber. No
 * state is kept between calls.
 */
using Engine.Scripting2.Lib.Modules.Math;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

internal class RuntimeMathModule : IMathModuleImplementation<Value>
{
    private static Value AcosImpl(Value xValue)
    {
        // An argument that does not coerce to a number is treated as 0, so acos then returns π/2,
        // about 1.5708.
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        // Inputs outside [-1, 1] give NaN, and the explicit double-to-decimal cast below throws
        // OverflowException for NaN.
        var result = System.Math.Acos((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Acos(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(AcosImpl, signature));

    private static Value AsinImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        // As with Acos, an argument outside [-1, 1] yields NaN, which the decimal cast rejects
        // with OverflowException.
        var result = System.Math.Asin((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Asin(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(AsinImpl, signature));

    private static Value AtanImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        var result = System.Math.Atan((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Atan(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(AtanImpl, signature));

    private static Value CosImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        var result = System.Math.Cos((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Cos(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(CosImpl, signature));

    private static Value SinImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        var result = System.Math.Sin((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Sin(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(SinImpl, signature));

    private static Value SinhImpl(Value value)
    {
        var x = Coerce.ToNumber(value).Otherwise(0m);
        // Results beyond decimal's range of about 7.9e28 make the cast throw OverflowException;
        // sinh(70) is about 1.26e30.
        var result = System.Math.Sinh((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Sinh(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(SinhImpl, signature));

    private static Value TanImpl(Value value)
    {
        var x = Coerce.ToNumber(value).Otherwise(0m);
        var result = System.Math.Tan((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Tan(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(TanImpl, signature));

    private static Value TanhImpl(Value value)
    {
        var x = Coerce.ToNumber(value).Otherwise(0m);
        var result = System.Math.Tanh((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Tanh(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(TanhImpl, signature));

    private static Value ToDegreesImpl(Value value)
    {
        var x = Coerce.ToNumber(value).Otherwise(0m);
        // No rounding is applied, matching ToRadians, so converting back and forth round-trips
        // to the precision that survives the double-to-decimal cast.
        var result = (decimal)((180 / System.Math.PI) * (double)x);
        return Value.CreateNumber(result);
    }

    public Value ToDegrees(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(ToDegreesImpl, signature));

    private static Value CoshImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        // Like Sinh, large arguments overflow decimal when cast back, for example x = 70.
        var result = System.Math.Cosh((double)x);
        return Value.CreateNumber((decimal)result);
    }

    private static Value AbsImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        // The value passes through double, so decimal digits beyond double precision are lost even
        // though abs only flips the sign.
        var result = System.Math.Abs((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Cosh(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(CoshImpl, signature));

    public Value Abs(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(AbsImpl, signature));

    private static Value ExpImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        // e^67 is about 1.25e29, above decimal's maximum, so arguments from 67 upward throw
        // OverflowException on the cast.
        var result = System.Math.Exp((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Exp(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(ExpImpl, signature));

    private static Value SqrtImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        // A negative argument gives NaN, and the cast throws OverflowException.
        var result = System.Math.Sqrt((double)x);
        return Value.CreateNumber((decimal)result);
    }

    public Value Sqrt(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(SqrtImpl, signature));

    private static Value ToRadiansImpl(Value xValue)
    {
        var x = Coerce.ToNumber(xValue).Otherwise(0m);
        // For x = 180 this gives π, about 3.14159265358979.
        var result = (System.Math.PI / 180.0) * (double)x;
        return Value.CreateNumber((decimal)result);
    }

    public Value ToRadians(IFunctionSignature signature)
        => new FunctionValue(HostedLibraryImplementer.Implement(ToRadiansImpl, signature));
}
