/*
 * Creates empty settings for OptionsParser to fill with input and output paths.
 */
namespace Zenranix.MxConvert
{
    public interface IConversionSettingsFactory
    {
        ConversionSettings Create();
    }
}
