namespace Norletix.Tools.Bot {
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper of Bitmap, to speed up pixel fetching.<para/>
/// 画素取得を高速化するためのBitmapのラッパー
/// </summary>
public class FastBitmap
{
	private Bitmap bmp;
	private BitmapData bmpdata;
	
	private byte[] buf;
	private int stride;
	
	public FastBitmap(String path)
		:this(new Bitmap(path))
	{}
	
	/// <summary>
	/// Constructor<para/>
	/// コンストラクタ
	/// </summary>
	public FastBitmap(Bitmap bmp)
		:this(bmp,true)
	{}
	
	/// <summary>
	/// With createCache, all pixels are copied into buf once and the lock is released. getPixel
	/// then reads from buf without holding a lock.
	/// </summary>
	public FastBitmap(Bitmap bmp,bool createCache)
	{
		this.bmp=bmp;
		
		if (createCache)
		{
			// 24bpp data holds 3 bytes per pixel in B, G, R order, and each row is padded to
			// Stride bytes. Example: width 10 gives 30 bytes per row and a stride of 32.
			BitmapData bmpdata=bmp.LockBits(new Rectangle(0,0,bmp.Width,bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			stride=bmpdata.Stride;
			
			// Stride can be negative, so the buffer size uses its magnitude.
			buf=new byte[Math.Abs(stride)*bmp.Height];
			Marshal.Copy(bmpdata.Scan0,buf,0,buf.Length);
			
			bmp.UnlockBits(bmpdata);
		}
	}
	
	/// <summary>
	/// Constructor to use shared cache buffer<para/>
	/// 共有キャッシュ・バッファを使用するコンストラクタ
	/// </summary>
	public FastBitmap(Bitmap bmp,byte[] buf,int dummyHeight)
	{
		this.bmp=bmp;
		
		BitmapData bmpdata=bmp.LockBits(new Rectangle(0,0,bmp.Width,bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
		stride=bmpdata.Stride;
		
		// The first dummyHeight rows of the shared buffer keep their existing contents; only the
		// rows after them are copied from this bitmap. Example: stride 5760 and dummyHeight 100
		// leave the first 576000 bytes untouched.
		int len=Math.Abs(stride)*dummyHeight;
		Marshal.Copy(bmpdata.Scan0+len,buf,len,buf.Length-len);
		
		bmp.UnlockBits(bmpdata);
		this.buf=buf;
	}
	
	/// <summary>
	/// Get the original Bitmap object<para/>
	/// 元のBitmapオブジェクトを取得する
	/// </summary>
	public Bitmap getOriginalBitmap()
	{
		return bmp;
	}
	
	/// <summary>
	/// The width of image<para/>
	/// 画像の幅
	/// </summary>
	public int Width{get{return bmp.Width;}}
	/// <summary>
	/// The height of image<para/>
	/// 画像の高さ
	/// </summary>
	public int Height{get{return bmp.Height;}}
	
	/// <summary>
	/// Must be called before using getPixel() when the cache is not created.<para/>
	/// キャッシュした画像を使用しない場合は使用の前に必ず呼ばれてなければならない
	/// </summary>
	public void lockBits()
	{
		// The lock is held until unlockBits, and stride is taken from this lock.
		bmpdata=bmp.LockBits(new Rectangle(0,0,bmp.Width,bmp.Height),ImageLockMode.ReadWrite,PixelFormat.Format24bppRgb);
		stride=bmpdata.Stride;
	}
	
	/// <summary>
	/// Must be called after lockBits() when the cache is not created.<para/>
	/// lockBits()を使用してキャッシュを使用しない場合の使用の後に呼ばれなくてはならない。
	/// </summary>
	public void unlockBits()
	{
		bmp.UnlockBits(bmpdata);
		bmpdata=null;
		// The Bitmap reference is dropped too, so Width, Height and uncached getPixel cannot be
		// used after this.
		bmp=null;
	}
	
	public bool hasCache()
	{
		return buf!=null;
	}
	
	/// <summary>
	/// Similar to Bitmap.getPixel()<para/>
	/// Bitmap.getPixel()の高速版
	/// </summary>
	/// <param name="x"> the X coordinate</param>
	/// <param name="y"> the Y coordinate</param>
	public Color getPixel(int x, int y)
	{
		// Row offset plus 3 bytes per pixel, with red at +2. Example: stride 32, x=2, y=1 gives
		// pos 38.
		int pos=stride*y+x*3;
		if (hasCache()) return Color.FromArgb(buf[pos+2],buf[pos+1],buf[pos+0]);
		
		// Neither cached nor locked, so this falls back to the slow Bitmap.GetPixel.
		if (bmpdata==null) return bmp.GetPixel(x,y);
		
		IntPtr ptr =bmpdata.Scan0;
		//B
		int pix_b=Marshal.ReadByte(ptr,pos);
		//G
		int pix_g=Marshal.ReadByte(ptr,pos+1);
		//R
		int pix_r=Marshal.ReadByte(ptr,pos+2);
		
		return Color.FromArgb(pix_r,pix_g,pix_b);
	}
	
	/// <summary>
	/// Get the color of pixel at the position specified and convert it to gray value.<para/>
	/// grayscaleで画素の取得
	/// </summary>
	/// <param name="x"> the X coordinate</param>
	/// <param name="y"> the Y coordinate</param>
	public int getGrayScaledPixel(int x, int y)
	{
		int pos=stride*y+x*3;
		// Weights 3:6:1 in tenths with integer division; white (255,255,255) gives 255. Without a
		// cache the result is always 0.
		if (hasCache()) return (buf[pos+2]*3+buf[pos+1]*6+buf[pos+0])/10;
		
		return 0;
	}
}
}
