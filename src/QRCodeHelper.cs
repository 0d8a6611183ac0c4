/*
 * Encodes a string as a 256-by-256 QR code texture.
 */
using ZXing;
public class QRCodeHelper {

    public static UnityEngine.Texture2D GenerateQRCode(string msg)
    {
        int qrWidth = 256;
        UnityEngine.Texture2D encoded = new UnityEngine.Texture2D(qrWidth, qrWidth);
        var writer = new BarcodeWriter{
            Format = BarcodeFormat.QR_CODE,
            Options = new ZXing.QrCode.QrCodeEncodingOptions
            {
                Height = qrWidth,
                Width = qrWidth
            }
        };

        // Returns one Color32 per pixel at the options' size, matching the texture.
        var color32 = writer.Write(msg);
        encoded.SetPixels32(color32);
        // Uploads the pixels so the texture shows them.
        encoded.Apply();

        return encoded;
    }
}
