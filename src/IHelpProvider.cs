/*
 * Prints short or full usage text, using the parser's option descriptions.
 */
namespace Zenranix.MxConvert
{
    public interface IHelpProvider
    {
        void ShowHelp(IOptionsParser optionsParser, bool shortMessage);
    }
}
