/*
 * Exposes fourteen unary math functions to scripts, each typed from number to number, and leaves
 * producing each function's value to an IMathModuleImplementation. Setup registers each function
 * with its own signature, a factory that forwards that signature to the matching implementation
 * method, and a documentation string. DesignTimeMathModule answers every method with Tau.Function
 * of the signature it receives, so a MathModule<Tau> built on it holds function types only. The
 * module declares no types and no submodules.
 */
using System;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Math
{
    /// <summary>
    /// Every method wraps the signature it receives as a function type, whichever function it
    /// serves; for sin, the number-to-number signature becomes the type of a function from number
    /// to number.
    /// </summary>
    internal class DesignTimeMathModule : IMathModuleImplementation<Tau>
    {
        public Tau Acos(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Asin(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Atan(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Cos(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Sin(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Sinh(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Tan(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Tanh(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau ToDegrees(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau ToRadians(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Cosh(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Abs(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Exp(IFunctionSignature signature)
            => Tau.Function(signature);

        public Tau Sqrt(IFunctionSignature signature)
            => Tau.Function(signature);
    }

    /// <summary>
    /// Provides a library of mathematical functions.
    /// </summary>
    public class MathModule<T> : FunctionLibrary<T>, IModule<T>
    {
        private readonly IMathModuleImplementation<T> _impl;

        /// <summary>
        /// Setup is the last constructor step, so the function table is complete once construction
        /// returns.
        /// </summary>
        public MathModule(IMathModuleImplementation<T> impl)
        {
            _impl = impl;
            Setup();
        }

        private void Setup()
        {
            // Each function builds a fresh signature with one parameter named x of type number,
            // returning number; the factory lambda captures that variable, so the value handed to
            // _impl is the same signature stored beside it.
            var acos = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            // Calling the stored factory with any argument returns _impl.Acos(acos); the argument
            // is discarded.
            Functions.Add("acos", (acos, _ => _impl.Acos(acos)));
            AddDocumentation("acos", "Returns the arccosine of x, in radians.");
            var asin = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("asin", (asin, _ => _impl.Asin(asin)));
            AddDocumentation("asin", "Returns the arcsine of x, in radians.");
            var atan = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("atan", (atan, _ => _impl.Atan(atan)));
            AddDocumentation("atan", "Returns the arctangent of x, in radians.");
            var cos = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("cos", (cos, _ => _impl.Cos(cos)));
            AddDocumentation("cos", "Returns the cosine of x, where x is in radians.");
            var sin = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("sin", (sin, _ => _impl.Sin(sin)));
            AddDocumentation("sin", "Returns the sine of x, where x is in radians.");
            var sinh = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("sinh", (sinh, _ => _impl.Sinh(sinh)));
            AddDocumentation("sinh", "Returns the hyperbolic sine of x.");
            var tan = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("tan", (tan, _ => _impl.Tan(tan)));
            AddDocumentation("tan", "Returns the tangent of x, where x is in radians.");
            var tanh = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("tanh", (tanh, _ => _impl.Tanh(tanh)));
            AddDocumentation("tanh", "Returns the hyperbolic tangent of x.");
            // Registration order differs from the implementation's member order, with cosh and
            // toRadians following toDegrees here; each entry is tied to its implementation method
            // by the call in its lambda, not by position.
            var toDegrees = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("toDegrees", (toDegrees, _ => _impl.ToDegrees(toDegrees)));
            AddDocumentation("toDegrees", "Converts an angle from radians to degrees.");
            var cosh = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("cosh", (cosh, _ => _impl.Cosh(cosh)));
            AddDocumentation("cosh", "Returns the hyperbolic cosine of x.");
            var toRadians = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("toRadians", (toRadians, _ => _impl.ToRadians(toRadians)));
            AddDocumentation("toRadians", "Converts an angle from degrees to radians.");
            var abs = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("abs", (abs, _ => _impl.Abs(abs)));
            AddDocumentation("abs", "Returns the absolute value of x.");
            var exp = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("exp", (exp, _ => _impl.Exp(exp)));
            AddDocumentation("exp", "Returns e raised to the power of x.");
            var sqrt = HostFunctionSignature.UnaryNonSelf("x", Tau.Number, Tau.Number);
            Functions.Add("sqrt", (sqrt, _ => _impl.Sqrt(sqrt)));
            AddDocumentation("sqrt", "Returns the square root of x.");
        }

        /// <summary>
        /// Types is the shared empty environment because this module declares no named types.
        /// </summary>
        public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;

        /// <summary>
        /// The module returns itself as its value environment, so the functions added in Setup are
        /// its values.
        /// </summary>
        public IEnvironment<T> Environment => this;

        public IEnvironment<IModule<T>> Modules => EmptyEnvironment<IModule<T>>.Instance;

        /// <summary>
        /// Each module in Modules is projected through an as-cast, so a module that is not an
        /// ITypeContainer becomes null; Modules is the shared empty instance here.
        /// </summary>
        public IEnvironment<ITypeContainer> TypeContainers => this.Modules?.Select(m => m as ITypeContainer);
    }
}
