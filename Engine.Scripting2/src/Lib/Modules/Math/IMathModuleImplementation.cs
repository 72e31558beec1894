/*
 * Declares the math functions a backend must build, each from an IFunctionSignature into the
 * backend's own TImpl result; because TImpl is declared out, an implementation producing a derived
 * type can stand where one producing its base type is expected.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Math;

public interface IMathModuleImplementation<out TImpl>
{
    TImpl Acos(IFunctionSignature signature);
    TImpl Asin(IFunctionSignature signature);
    TImpl Atan(IFunctionSignature signature);
    TImpl Cos(IFunctionSignature signature);
    TImpl Sin(IFunctionSignature signature);
    TImpl Sinh(IFunctionSignature signature);
    TImpl Tan(IFunctionSignature signature);
    TImpl Tanh(IFunctionSignature signature);
    TImpl ToDegrees(IFunctionSignature signature);
    TImpl ToRadians(IFunctionSignature signature);
    TImpl Cosh(IFunctionSignature signature);
    TImpl Abs(IFunctionSignature signature);
    TImpl Exp(IFunctionSignature signature);
    TImpl Sqrt(IFunctionSignature signature);
}
