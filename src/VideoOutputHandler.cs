/*
 * Keeps an int pixel array and copies it row by row into a byte buffer whose dimensions are
 * rounded up to powers of two, then loads that buffer into a Unity texture. Link uses an array
 * owned by the caller, while Resize allocates a new one. Both allocate a fresh byte buffer, so
 * UpdateTexture needs one of them to run first.
 */
using UnityEngine;
using Phoenix.Machine.Video;

public class VideoOutputHandler : IVideoOutputHandler {
	
	private int _WIDTH;
	private int _HEIGHT;
	private int[] _IMG;
	private byte[] _BUFFER;
	
	/// <summary>
	/// Bytes per pixel. It matches the four bytes of each int that BlockCopy moves.
	/// </summary>
	public const int TEXTURE_PIXEL_SIZE = 4;
	
	
	public VideoOutputHandler ()
	{
	}
	
	#region IVideoOutputHandler implementation
	public int WIDTH {
		get {
			return _WIDTH;
		}
	}
	
	public int HEIGHT {
		get {
			return _HEIGHT;
		}
	}
	
	public int[] DATA {
		get {
			return _IMG;
		}
	}
	
	public byte[] BUFFER {
		get {
			return _BUFFER;
		}
	}
	
	public void Link (int[] buffer, int width, int height)
	{
		_WIDTH = width;
		_HEIGHT = height;
		_IMG = buffer;
		// For example, a 160 × 144 image gives a buffer of 256 × 4 × 256 = 262144 bytes.
		_BUFFER = new byte[nextPowerOfTwo(width) * TEXTURE_PIXEL_SIZE * nextPowerOfTwo(height)];
	}
	
	public void Reset ()
	{
	}
	
	public void Resize (int width, int height)
	{
		_WIDTH = width;
		_HEIGHT = height;
		_IMG = new int[_WIDTH * _HEIGHT];
		_BUFFER = new byte[nextPowerOfTwo(width) * TEXTURE_PIXEL_SIZE * nextPowerOfTwo(height)];
	}
	
	public void SetBuffer (int[] ibuffer, bool filtered)
	{
	}
	
	public void UpdateTexture(Texture2D curTexture) {
		
		int textureW = curTexture.width;
		int textureH = curTexture.height;
		// For example, a texture 256 high and an image 144 high give an offset of 112, so image
		// row 0 is written to texture row 112. The image fills the last HEIGHT rows of the
		// texture.
		int offSetY = textureH - _HEIGHT;
		
		for(int i = 0; i < HEIGHT; i++) {
			// Offsets are in bytes. The source stride is WIDTH × 4 and the destination stride is
			// the texture width × 4, so the texture must be at least the padded size allocated in
			// Link or Resize.
			System.Buffer.BlockCopy(_IMG, i * WIDTH * TEXTURE_PIXEL_SIZE, _BUFFER, 
			                        (i + offSetY) * textureW * TEXTURE_PIXEL_SIZE, WIDTH * TEXTURE_PIXEL_SIZE);
		}
		
		curTexture.LoadRawTextureData(_BUFFER);
		curTexture.Apply();
	}

	/// <summary>
	/// Returns the value unchanged when it is already a power of two, and otherwise the next one
	/// up, for example 144 → 256.
	/// </summary>
	private int nextPowerOfTwo(int value) {
		if (Mathf.IsPowerOfTwo(value)) {
			return value;
		}

		return Mathf.NextPowerOfTwo(value);

	}
	#endregion

}
