/*
 * Declares an enum of four update kinds; FIRST is the default zero value.
 */
namespace DFSSearchUI.Models
{

    public enum UpdateType
    {
        FIRST,
        PRE,
        NEXT,
        NONE
    }
}
