/*
 * Scores how well a template matches a region of a larger target image, and prepares captured
 * frames for that scoring. A frame can have even dark borders cut off by trimBlackBelt, be
 * center-cropped and scaled to 320x240 by getQVGA, or be cut to a rectangle by trimImage. Each
 * matching method walks every template pixel and reads the target pixel shifted by posx,posy. It
 * reduces both pixels to one number and returns the root mean square difference, so 0 means a
 * perfect match. The only state is the border width kept per frame size and the static smallest
 * offsets that check logs.
 */
namespace Norletix.Tools.Bot {
using System;
using System.Drawing;

/// <summary>
/// The class includesimage comparing methods.<para/>
/// 画像の比較を行うメソッドを含むクラス。
/// </summary>
public class ImageProcessor
{
	/// <summary>
	/// Border widths found by trimLenInit. They are reused while frames keep the size in prevWidth
	/// and prevHeight; both sizes start at 0, so the first frame is always measured.
	/// </summary>
	private int trimLenY;
	private int trimLenX;
	private int prevWidth;
	private int prevHeight;
	/// <summary>
	/// Counts the dark rows at the top of the left column, where dark means R+G+B below 30. If that
	/// whole column is dark, the frame is taken as pillarboxed, and the dark columns along the top
	/// row are counted instead.
	/// </summary>
	private void trimLenInit(Bitmap template)
	{
		trimLenX=0;
		trimLenY=0;
		
		for(int y=0; y<template.Height; y++)
		{
			Color col=template.GetPixel(0,y);
			if (col.R+col.G+col.B>=30) break;
			trimLenY++;
		}
		if (trimLenY==template.Height)
		{
			trimLenY=0;
			for(int x=0; x<template.Width; x++)
			{
				Color col=template.GetPixel(x,0);
				if (col.R+col.G+col.B>=30) break;
				trimLenX++;
			}
		}
	}
	
	/// <summary>
	/// Trim a black belt.<para/>
	/// 黒帯を切り落とす
	/// </summary>
	public Bitmap trimBlackBelt(Bitmap bitmap)
	{
		try
		{
			// The border is measured again only when the frame size changes, since frames of one
			// size are taken to share the same border.
			if (bitmap.Width!=prevWidth || bitmap.Height!=prevHeight)
			{
				trimLenInit(bitmap);
				prevWidth=bitmap.Width;
				prevHeight=bitmap.Height;
			}
			
			if (trimLenY>0 || trimLenX>0)
			{
				// Cuts the same amount from both sides. With trimLenY 60 on a 1920x1080 frame, the
				// kept rectangle is 1920x960 starting at y=60.
				Rectangle rect=new Rectangle(trimLenX,trimLenY,bitmap.Width-trimLenX*2,bitmap.Height-trimLenY*2);
				Bitmap bitmap2=bitmap.Clone(rect,bitmap.PixelFormat);
				bitmap.Dispose();
				bitmap=bitmap2;
			}
		}catch {}
		
		return bitmap;
	}
	
	/// <summary>
	/// Resize a image bitmap as if it has QVGA (320x240) resolution<para/>
	/// QVGA解像度(320x240)にリサイズする
	/// <param name="bitmap"> the image</param>
	/// </summary>
	public Bitmap getQVGA(Bitmap bitmap)
	{
		Bitmap cropped=null;
		// Integer division; a frame wider than 4:3 is first center-cropped to 4:3. For 1920x1080,
		// 480>360, so newwidth is 1440 and the crop starts at x=240. Narrower frames are only
		// scaled to 320x240.
		if (bitmap.Width/4>bitmap.Height/3)
		{
			int newwidth=bitmap.Height*4/3;
			bitmap=cropped=bitmap.Clone(new Rectangle((bitmap.Width-newwidth)/2,0,newwidth,bitmap.Height),bitmap.PixelFormat);
		}
		bitmap=new Bitmap(bitmap,320, 240);
		if (cropped!=null) cropped.Dispose();
		return bitmap;
	}
	
	/// <summary>
	/// Trim a image. May throw ArgumentException if invalid coordinates and size are specified<para/>
	/// 画像をトリミングする。不正な座標値が指定された場合はArgumentExceptionが飛ぶことがある。
	/// </summary>
	public Bitmap trimImage(Bitmap bitmap,int x,int y,int w,int h)
	{
		try
		{
			// Returns null instead of throwing when the rectangle does not fit inside the bitmap.
			return bitmap.Clone(new Rectangle(x,y,w,h),bitmap.PixelFormat);
		}catch
		{
			return null;
		}
	}
	
	/// <summary>
	/// The template must fit inside the target at posx,posy. Gray is (3R+6G+B)/10, which stays
	/// within 0..255. If every pixel differs by 10, the result is sqrt(100)=10.
	/// </summary>
	public double getMatchingAns(FastBitmap target,FastBitmap template,int posx,int posy)
	{
		long diff=0;
		int cnt=0;
		
		//For each pixels
		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				//Get a pixel
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.getPixel(x+posx,y+posy);
				
				//Convert them to grayscale values
				int tempgs=(tempcol.R * 3 + tempcol.G * 6 + tempcol.B)/10;
				int targetgs=(targetcol.R * 3 + targetcol.G * 6 + targetcol.B)/10;
				
				//Calc
				diff+=(tempgs-targetgs)*(tempgs-targetgs);
				cnt++;
			}
		}
		
		return Math.Sqrt((double)diff/cnt);
	}
	
	/// <summary>
	/// For pixels, compare grayscaled images.<para/>
	/// 画素同士をグレースケールで比較して誤差を求める。
	/// </summary>
	public double getMatchingAns(Bitmap target,FastBitmap template,int posx,int posy)
	{
		long diff=0;
		int cnt=0;
		
		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.GetPixel(x+posx,y+posy);
				
				int tempgs=(tempcol.R * 3 + tempcol.G * 6 + tempcol.B)/10;
				int targetgs=(targetcol.R * 3 + targetcol.G * 6 + targetcol.B)/10;
				
				diff+=(tempgs-targetgs)*(tempgs-targetgs);
				cnt++;
			}
		}
		
		return Math.Sqrt((double)diff/cnt);
	}
		
	/// <summary>
	/// Smallest offsets passed to check so far. They are shared by all instances.
	/// </summary>
	private static int eposx=1920,eposy=1080;
	
	/// <summary>
	/// Prints the pair each time either offset reaches a new minimum.
	/// </summary>
	private static void check(int posx,int posy)
	{
		if (posx<eposx)
		{
			eposx=posx;
			Console.WriteLine(string.Format("posx~{0}, posy={1}",eposx,eposy));
		}
		if (posy<eposy)
		{
			eposy=posy;
			Console.WriteLine(string.Format("posx~{0}, posy={1}",eposx,eposy));
		}
	}
		
	
	public double getMatchingAnsDQX(Bitmap target,FastBitmap template,int posx,int posy)
	{
		long diff=0;
		int cnt=0;
		
		check(posx,posy);
		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.GetPixel(x+posx,y+posy);
				
				int tempgs=(tempcol.R * 3 + tempcol.G * 6 + tempcol.B)/10;
				int targetgs=(targetcol.R * 3 + targetcol.G * 6 + targetcol.B)/10;
				
				// Only pixels where either side is bright add to diff, yet cnt counts every pixel.
				// Dark areas on both sides therefore pull the score toward 0 instead of being
				// skipped.
				if (tempgs>128 || targetgs>150)
					diff+=(tempgs-targetgs)*(tempgs-targetgs);
				cnt++;
			}
		}
		
		// An empty template gives 0 instead of dividing by zero.
		if (cnt==0) cnt=1;
		return Math.Sqrt((double)diff/cnt);
	}
	
	public double getMatchingAnsDQX(FastBitmap target,FastBitmap template,int posx,int posy)
	{
		long diff=0;
		int cnt=0;
		
		check(posx,posy);
		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.getPixel(x+posx,y+posy);
				
				int tempgs=(tempcol.R * 3 + tempcol.G * 6 + tempcol.B)/10;
				int targetgs=(targetcol.R * 3 + targetcol.G * 6 + targetcol.B)/10;
				
				if (tempgs>128 || targetgs>150)
					diff+=(tempgs-targetgs)*(tempgs-targetgs);
				cnt++;
			}
		}
		
		if (cnt==0) cnt=1;
		return Math.Sqrt((double)diff/cnt);
	}
	
	/// <summary>
	/// A different method of converting colored images into grayscale.<para/>
	/// 別の方式でグレースケールを求める。
	/// </summary>
	public double getMatchingAnsX(Bitmap target,FastBitmap template,int posx,int posy)
	{
		long diff=0;
		int cnt=0;
		
		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				// Reads the template's gray value from its cached buffer, using the same 3:6:1
				// weighting as the target side.
				int tempy=template.getGrayScaledPixel(x,y);
				Color targetcol=target.GetPixel(x+posx,y+posy);
				int targety=(targetcol.R * 3 + targetcol.G * 6 + targetcol.B)/10;
				
				diff+=(tempy-targety)*(tempy-targety);
				cnt++;
			}
		}
		
		return Math.Sqrt((double)diff/cnt);
	}
	
	/// <summary>
	/// Compare images by RGB factor.<para/>
	/// RGBの各色を個別に比較する。
	/// </summary>
	/// <param name="r"> weight of the red channel</param>
	/// <param name="g"> weight of the green channel</param>
	/// <param name="b"> weight of the blue channel</param>
	public double getColMatchingAns(Bitmap target,FastBitmap template,int posx,int posy,int r,int g,int b)
	{
		long area=0;
		int cnt=0;

		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.GetPixel(x+posx,y+posy);

				// A weighted mean of the channels, so r+g+b must not be zero. For example, weights
				// 1,0,0 compare only the red channel.
				int _template=(tempcol.R*r+tempcol.G*g+tempcol.B*b)/(r+g+b);
				int _target=(targetcol.R*r+targetcol.G*g+targetcol.B*b)/(r+g+b);

				area+=(_template-_target)*(_template-_target);
				cnt++;
			}
		}

		return Math.Sqrt((double)area/cnt);
	}
	
	/// <summary>
	/// Turn the images using threshold and calculate.<para/>
	/// 画像を閾値でON-OFF化したものを比較して求める。
	/// </summary>
	public double getBinMatchingAns(Bitmap target,FastBitmap template,int posx,int posy,int threshold)
	{
		long diff=0;
		int cnt=0;

		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.GetPixel(x+posx,y+posy);

				int tempgs=(tempcol.R * 3 + tempcol.G * 6 + tempcol.B)/10;
				int targetgs=(targetcol.R * 3 + targetcol.G * 6 + targetcol.B)/10;
				
				// After thresholding, each pixel adds 0 or 65025. The result is therefore 255
				// times the square root of the share of pixels that disagree: 25% disagreeing
				// gives 127.5.
				tempgs=tempgs>=threshold?255:0;
				targetgs=targetgs>=threshold?255:0;
				
				diff+=(tempgs-targetgs)*(tempgs-targetgs);
				cnt++;
			}
		}

		return Math.Sqrt((double)diff/cnt);
	}
	
	public double getBinMatchingGreenAns(Bitmap target,FastBitmap template,int posx,int posy,int threshold)
	{
		long diff=0;
		int cnt=0;

		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.GetPixel(x+posx,y+posy);

				// Thresholds the green channel alone, with no gray conversion.
				int tempgs=tempcol.G;
				int targetgs=targetcol.G;
				
				tempgs=tempgs>=threshold?255:0;
				targetgs=targetgs>=threshold?255:0;
				
				diff+=(tempgs-targetgs)*(tempgs-targetgs);
				cnt++;
			}
		}

		return Math.Sqrt((double)diff/cnt);
	}
	
	/// <summary>
	/// Convert the images into grayscale, extend contrast, and calculate error.<para/>
	/// グレースケールの画素をコントラスト強調してから、誤差を求める。
	/// </summary>
	public double getContrastedMatchingAns(Bitmap target,FastBitmap template,
		int posx,int posy,int r,int g,int b)
	{
		long diff=0;
		int cnt=0;
		
		int n=template.Width*template.Height;
		int[] tempgs=new int[n];
		int[] targetgs=new int[n];
		
		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.GetPixel(x+posx,y+posy);
				
				// Divides by 10, not by r+g+b. The weights must keep values within 0..255, because
				// histoSum uses them as indexes; weights 3,6,1 do.
				int _tgs=(tempcol.R*r+tempcol.G*g+tempcol.B*b)/10;
				int _targs=(targetcol.R*r+targetcol.G*g+targetcol.B*b)/10;
				
				tempgs[template.Width*y+x]=_tgs;
				targetgs[template.Width*y+x]=_targs;
			}
		}
		
		// Cumulative histograms of each image are built separately, so each image is
		// contrast-stretched on its own before comparing.
		int[] histotemp=histoSum(tempgs);
		int[] histotarget=histoSum(targetgs);
		
		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				// Maps each value to its rank, 255*count(values<=v)/n. For template values
				// {0,0,100,200}, n=4, this gives 127, 127, 191 and 255. Images differing only in
				// brightness or contrast then compare as equal.
				int _target=255*histotarget[targetgs[template.Width*y+x]]/n;
				
				int _temp=
					255*histotemp[tempgs[template.Width*y+x]]/n;
						
				
				diff+=(_target-_temp)*(_target-_temp);
				cnt++;
			}
		}
		
		return Math.Sqrt((double)diff/cnt);
	}
	
	/// <summary>
	/// Returns a 256-entry running total, where sum[v] is how many values are at most v. Every
	/// value must be in 0..255.
	/// </summary>
	private int[] histoSum(int[] values)
	{
		int[] count=new int[256];
		int[] sum=new int[256];
		for (int i=0; i<256; i++)
			count[i]=0;
		
		for (int i=0; i<values.Length; i++)
			count[values[i]]++;
		
		sum[0]=count[0];
		for (int i=1; i<256; i++)
			sum[i]=sum[i-1]+count[i];
		
		return sum;
	}
	
	/// <summary>
	/// Same weighted-channel comparison as the Bitmap overload, but the target is read through
	/// FastBitmap.getPixel.
	/// </summary>
	public double getColMatchingAns(FastBitmap target,FastBitmap template,
		int posx,int posy,int r,int g,int b)
	{
		long area=0;
		int cnt=0;

		for (int y=0; y<template.Height; y++)
		{
			for (int x=0; x<template.Width; x++)
			{
				Color tempcol=template.getPixel(x,y);
				Color targetcol=target.getPixel(x+posx,y+posy);

				int _template=(tempcol.R*r+tempcol.G*g+tempcol.B*b)/(r+g+b);
				int _target=(targetcol.R*r+targetcol.G*g+targetcol.B*b)/(r+g+b);

				area+=(_template-_target)*(_template-_target);
				cnt++;
			}
		}

		return Math.Sqrt((double)area/cnt);
	}

}
}
