/*
 * Renders text as a QR code, returned as PNG image bytes.
 */
namespace Calvora.EvtaVel.BusinessLayer.Util
{
    public static class DrawingUtils
    {
        public static byte[] GenerateQrCode(string textToIncorporate, int size = 2)
        {
            // Null input encodes as an empty string.
            if (textToIncorporate == null)
                textToIncorporate = string.Empty;
            var qrGenerator = new QRCoder.QRCodeGenerator();
            var qrCodeData = qrGenerator.CreateQrCode(textToIncorporate, QRCoder.QRCodeGenerator.ECCLevel.Q);
            var qrCode = new QRCoder.PngByteQRCode(qrCodeData);
            // size is pixels per module; true draws the quiet-zone border.
            return qrCode.GetGraphic(size, true);
        }
    }
}
