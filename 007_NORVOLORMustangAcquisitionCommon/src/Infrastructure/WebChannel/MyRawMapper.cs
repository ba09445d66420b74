/*
 * Maps every content type to raw format, so the web binding passes message bodies on unparsed.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure.WebChannel
{
    using System.ServiceModel.Channels;

    public class MyRawMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            return WebContentFormat.Raw;
        }
    }
}
