// Stand-in for ZXing.Net's Windows binding: a BarcodeWriter whose output is a System.Drawing.Bitmap.
using System.Drawing;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>
    /// 条码写入器：输出 System.Drawing.Bitmap
    /// </summary>
    public class BarcodeWriter : BarcodeWriter<Bitmap>
    {
        public BarcodeWriter()
        {
            this.Renderer = new BitmapRenderer();
        }
    }

    /// <summary>
    /// 把条码矩阵画成黑白位图（一个模块一个像素，矩阵已按选项的宽高放大）
    /// </summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Bitmap Render(BitMatrix aMatrix, BarcodeFormat aFormat, string aContent)
        {
            return this.Render(aMatrix, aFormat, aContent, null);
        }

        public Bitmap Render(BitMatrix aMatrix, BarcodeFormat aFormat, string aContent, EncodingOptions aOptions)
        {
            Bitmap _Bitmap = new Bitmap(aMatrix.Width, aMatrix.Height);
            for (int _Y = 0; _Y < aMatrix.Height; _Y++)
            {
                for (int _X = 0; _X < aMatrix.Width; _X++)
                {
                    _Bitmap.SetPixel(_X, _Y, aMatrix[_X, _Y] ? Color.Black : Color.White);
                }
            }
            return _Bitmap;
        }
    }
}
