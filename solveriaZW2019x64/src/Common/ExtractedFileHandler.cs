/*
 * Declares the handler signature through which extracted catalogue files are passed to
 * subscribers.
 */
namespace acad_bimtools.Common
{
    public delegate void ExtractedFileHandler(object sender, ExtractedFileArg e);
}
