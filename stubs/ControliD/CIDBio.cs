// Plain stand-in for the ControliD iDBio fingerprint reader SDK: a device that can't be had here.
// It answers like a machine with no reader plugged in.
namespace ControliD
{
    public enum RetCode
    {
        SUCCESS = 1,
        ERROR_UNKNOWN = 0,
        ERROR_NO_DEVICE = -1,
        ERROR_CAPTURE_TIMEOUT = -2
    }

    public class CIDBio
    {
        public static RetCode Init()
        {
            return RetCode.ERROR_NO_DEVICE;
        }

        public static RetCode Terminate()
        {
            return RetCode.SUCCESS;
        }

        public RetCode CaptureImageAndTemplate(out string template, out byte[] imageBuf, out uint width, out uint height, out int quality)
        {
            template = null;
            imageBuf = new byte[0];
            width = 0;
            height = 0;
            quality = 0;
            return RetCode.ERROR_NO_DEVICE;
        }

        public RetCode MatchTemplates(string template1, string template2, out int score)
        {
            score = 0;
            return RetCode.ERROR_NO_DEVICE;
        }
    }
}
