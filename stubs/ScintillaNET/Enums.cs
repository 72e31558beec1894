// Replacement for ScintillaNET's enumerations used by the callers.
namespace ScintillaNET
{
    public enum SmartIndent
    {
        None,
        CPP,
        CPP2,
        Simple
    }

    public enum IndicatorStyle
    {
        Plain,
        Squiggle,
        TT,
        Diagonal,
        Strike,
        Hidden,
        Box,
        RoundBox
    }

    public enum MarginType
    {
        Symbol,
        Number,
        Back,
        Fore
    }
}
