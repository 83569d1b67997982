/*
 * Builds one browse thumbnail by stacking three images into a fanned cascade on a single bitmap.
 * BuildDynamicBrowseImage scales each input to a fixed card size and frames it with SetBorder. It
 * darkens the two back cards by different amounts with DarkenImage, then draws all three back to
 * front, so the undarkened first image lands on top at the lower left. SetImageOpacity is a
 * separate helper that fades an image through its alpha channel instead of overlaying black.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Brarito.Rental.Kernel.Views.Browse
{
  public static class ImageCombinerLibrary
  {
    public static Bitmap BuildDynamicBrowseImage(Image[] imageList)
    {
      // Exactly three images are required; null or any other count returns null rather than
      // throwing.
      if (imageList == null || imageList.Length != 3)
        return null;
      int pixels = 262;
      int pixels1 = 370;
      double num1 = 0.086;
      double num2 = 0.0424;
      double num3 = 0.01;
      // With the fixed 262x370 card size, the horizontal step is round(22.532)=23, the vertical
      // step is round(15.688)=16 and the border is round(2.62)=3.
      int num4 = (int) Math.Round(num1 * (double) pixels);
      int num5 = (int) Math.Round(num2 * (double) pixels1);
      int num6 = (int) Math.Round(num3 * (double) pixels);
      // With three images this is 3*4=12, so the canvas is 262+12+69=343 wide and 370+12+32=414
      // tall, and each bordered card is 268x376.
      int num7 = num6 * (2 + imageList.Length - 1);
      int width = pixels + num7 + num4 * 3;
      int height = pixels1 + num7 + num5 * 2;
      Bitmap bitmap1 = new Bitmap(width, height);
      Graphics graphics = Graphics.FromImage((Image) bitmap1);
      // The last image is drawn first and darkest, at (75,0) in the top-right corner, so the later
      // draws overlap it.
      Bitmap image1 = ImageCombinerLibrary.DarkenImage((Image) ImageCombinerLibrary.SetBorder(ImageCombinerLibrary.ScaleImage(imageList[2], pixels, pixels1), num6), 0.6f);
      graphics.DrawImage((Image) image1, new Point()
      {
        X = bitmap1.Width - image1.Width,
        Y = 0
      });
      // The middle image sits one horizontal step left of the back card and is centred vertically,
      // at (52,19).
      Bitmap image2 = ImageCombinerLibrary.DarkenImage((Image) ImageCombinerLibrary.SetBorder(ImageCombinerLibrary.ScaleImage(imageList[1], pixels, pixels1), num6), 0.3f);
      graphics.DrawImage((Image) image2, new Point()
      {
        X = bitmap1.Width - num4 - image2.Width,
        Y = (bitmap1.Height - image2.Height) / 2
      });
      // The first image stays undarkened and is drawn last at (0,38), the bottom-left, so it
      // covers the other two.
      Image image3 = ImageCombinerLibrary.ScaleImage(imageList[0], pixels, pixels1);
      Bitmap image4 = ImageCombinerLibrary.SetBorder(image3, num6);
      graphics.DrawImage((Image) image4, new Point()
      {
        X = 0,
        Y = bitmap1.Height - image3.Height - 2 * num6
      });
      return bitmap1;
    }

    public static Image ScaleImage(Image image, int width, int height)
    {
      if (image == null)
        throw new ArgumentNullException("Image is null.");
      if (width <= 0 || height <= 0)
        throw new ArgumentOutOfRangeException("Width or Height less than or equal to 0.");
      // When no resizing is needed the caller gets the same instance back rather than a copy, so
      // it must not be disposed as if it were new.
      if (image.Width == width && image.Height == height)
        return image;
      return (Image) new Bitmap(image, new Size()
      {
        Width = width,
        Height = height
      });
    }

    public static Bitmap SetBorder(Image image, int borderWidth)
    {
      if (image == null)
        throw new ArgumentNullException("Image is null.");
      if (borderWidth <= 0)
        throw new ArgumentOutOfRangeException("borderWidth less than or equal to 0.");
      // The canvas grows by the border on every side; for example, a 262x370 image with border 3
      // becomes 268x376.
      Bitmap bitmap1 = new Bitmap(image.Width + 2 * borderWidth, image.Height + 2 * borderWidth);
      using (Graphics graphics = Graphics.FromImage((Image) bitmap1))
      {
        Pen pen = new Pen((Brush) new SolidBrush(Color.FromArgb(60, 56, 57)), (float) borderWidth);
        // Inset alignment keeps the whole stroke inside the rectangle, so the full-size frame is
        // not clipped at the bitmap edges.
        pen.Alignment = PenAlignment.Inset;
        graphics.DrawImage(image, new Rectangle(borderWidth, borderWidth, image.Width + borderWidth, image.Height + borderWidth));
        graphics.DrawRectangle(pen, new Rectangle(0, 0, bitmap1.Width, bitmap1.Height));
      }
      return bitmap1;
    }

    public static Bitmap DarkenImage(Image image, float opacity)
    {
      if (image == null)
        throw new ArgumentNullException("Image is null.");
      if ((double) opacity < 0.0 || (double) opacity > 1.0)
        throw new ArgumentOutOfRangeException("Opacity needs to be between 0 and 1 inclusive.");
      Bitmap bitmap = new Bitmap(image);
      using (Graphics graphics = Graphics.FromImage((Image) bitmap))
      {
        graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
        // The overlay alpha is ceil(opacity*255): 0.6 gives 153 and 0.3 gives 77, while opacity 0
        // gives alpha 0 and leaves the image unchanged.
        graphics.FillRectangle((Brush) new SolidBrush(Color.FromArgb((int) Math.Ceiling((double) (opacity * (float) byte.MaxValue)), 0, 0, 0)), new Rectangle(0, 0, image.Width, image.Height));
      }
      return bitmap;
    }

    public static Bitmap SetImageOpacity(Image image, float opacity)
    {
      if (image == null)
        throw new ArgumentNullException("Image is null.");
      if ((double) opacity <= 0.0)
        throw new ArgumentOutOfRangeException("Opacity needs to be between 0 and 1 inclusive.");
      Bitmap bitmap1 = new Bitmap(image.Width, image.Height);
      using (Graphics graphics = Graphics.FromImage((Image) bitmap1))
      {
        // Only the alpha entry of the otherwise identity matrix is scaled, so colours are kept and
        // alpha is multiplied; for example, 0.5 halves each pixel's alpha.
        ColorMatrix colorMatrix1 = new ColorMatrix()
        {
          Matrix33 = opacity
        };
        ImageAttributes imageAttance = new ImageAttributes();
        imageAttance.SetColorMatrix(colorMatrix1, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        graphics.DrawImage(image, new Rectangle(0, 0, bitmap1.Width, bitmap1.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttance);
      }
      return bitmap1;
    }
  }
}
