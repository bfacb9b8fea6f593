using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Threading;

// Usage: Attach the script to your main camera
// If you have two then only attach to one
public class BRAROTIAScreenRecorder : MonoBehaviour
{
	/// <summary>
	/// RAW and PPM write the texture's raw bytes as they are; only JPG and PNG are encoded.
	/// </summary>
	public enum Format { RAW, JPG, PNG, PPM };
	
	//you can add as many cameras as you want
	public Camera[] cameras;
	/// <summary>
	/// Capture size in pixels, independent of the screen size. It is read only when the render
	/// texture is rebuilt on a capture.
	/// </summary>
	public int captureWidth = 750;
	public int captureHeight = 1334;
	public Format format = Format.PNG;
	public string folder;
	
	//private vars
	private Rect rect;
	private RenderTexture renderTexture;
	private Texture2D screenShot;
	
	// Keeps track of how many screenshots were written to (cached) disk since last app start
	private int counter;
	/// <summary>
	/// Set by CaptureScreenshot and consumed in the next Update, so the render happens on the main
	/// thread during the frame loop.
	/// </summary>
	private bool captureScreenshot;
	private Action captureCallback;
	
	/// <summary>
	/// Written by the worker thread once the file is on disk, then picked up and cleared in Update
	/// so the callback runs on the main thread.
	/// </summary>
	private string savedScreenshotPath;
	private Action<string> savedScreenshotCallback;
	
	/// <summary>
	/// Deletes every "screen_*" file in the folder, so captures last only as long as this
	/// component.
	/// </summary>
	private void OnDestroy()
	{
		if (System.IO.Directory.Exists(folderPath()))
		{
			foreach (string screenshot in System.IO.Directory.GetFiles(folderPath(), "screen_*"))
			{
				System.IO.File.Delete(screenshot);
			}
		}
	}
		
	public void CaptureScreenshot(Action callback = null)
	{
		captureCallback = callback;
		captureScreenshot = true;
	}
	
	/// <summary>
	/// Reports null at once if nothing has been captured yet. Otherwise the callback receives the
	/// file path from a later Update, after the write finishes. A second call before then replaces
	/// the pending callback.
	/// </summary>
	public void SaveScreenshot(Action<string> callback = null)
	{
		if (screenShot == null)
		{
			if (callback != null)
			{
				callback(null);
			}
			return;
		}
		savedScreenshotPath = null;
		savedScreenshotCallback = callback;		
		
		// Generate filename and optional header
		string filename = uniqueFilename((int)rect.width, (int)rect.height);
		byte[] fileHeader = null;
		byte[] fileData = null;
		
		// Convert screen captur to raw, png, jpg or ppm
		if(format == Format.RAW) {
			fileData = screenShot.GetRawTextureData();
		}
		else if (format == Format.PNG) {
			fileData = screenShot.EncodeToPNG();
		}
		else if(format == Format.JPG) {
			fileData = screenShot.EncodeToJPG();
		} else {
			// Binary PPM header: magic, width and height, and max channel value 255. For example
			// "P6\n750 1334\n255\n".
			string headerStr = string.Format("P6\n{0} {1}\n255\n", rect.width, rect.height);
			fileHeader = System.Text.Encoding.ASCII.GetBytes(headerStr);
			fileData = screenShot.GetRawTextureData();
		}
		
		// Write screenshot to file        
		new Thread(() =>
	    {
			FileStream fs = File.Create(filename);
			if(fileHeader != null) {
				fs.Write(fileHeader, 0, fileHeader.Length);
			}
			fs.Write(fileData, 0, fileData.Length);
	        fs.Close();
	        Debug.Log(String.Format("Wrote screenshot {0} of size {1}", filename, fileData.Length));
			savedScreenshotPath = filename;
	    }).Start();
	}

	// Detect when a capture is requested
	private void Update()
	{
		if (captureScreenshot)
		{
			captureScreenshot = false;
			
			// Check if renderTexture has been set up
			if (renderTexture == null)
			{
				// The render texture is destroyed after every capture, so this block runs on each
				// capture and picks up changed capture sizes.
				rect = new Rect (0, 0, captureWidth, captureHeight);
				renderTexture = new RenderTexture(captureWidth, captureHeight, 24);
				
				if(screenShot != null)
				{
					Destroy(screenShot);
				}
				screenShot = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);
			}
			
			// Render camera(s) into texture
			foreach (Camera _camera in cameras) {
				// Each camera's own target is restored after rendering, so normal rendering
				// continues unchanged.
				RenderTexture prevCameraTargetTexture = _camera.targetTexture;
				_camera.targetTexture = renderTexture;
				_camera.Render();
				_camera.targetTexture = prevCameraTargetTexture;
			}
			
			// ReadPixels reads from the active render texture, so this must be set first.
			RenderTexture.active = renderTexture;
			screenShot.ReadPixels(rect, 0, 0);

			RenderTexture.active = null;
			Destroy(renderTexture);
			renderTexture = null;
			
			if (captureCallback != null)
			{
				captureCallback.Invoke();
				captureCallback = null;
			}
		}
		
		if (savedScreenshotPath != null)
		{
			if (savedScreenshotCallback != null)
			{
				savedScreenshotCallback.Invoke(savedScreenshotPath);
			}
			savedScreenshotCallback = null;
			savedScreenshotPath = null;
		}
	}
	
	/// <summary>
	/// Caches the resolved path in "folder" on the first call. In the editor this is "screenshots"
	/// beside the Assets folder; on device it is under the temporary cache.
	/// </summary>
	private String folderPath()
	{
		if (this.folder == null || this.folder.Length == 0)
		{
			// Set path to persistent cache if not specified
			if (Application.isEditor)
			{
				folder = Application.dataPath;
				folder = Path.GetFullPath(folder + "/..");
			}
			else
			{
				folder = Application.temporaryCachePath;
			}
			
			folder += "/screenshots";
		}
		return folder;
	}
	
	private string uniqueFilename(int width, int height)
	{		
		if (this.counter == 0)
		{
			folderPath();
			
			// Create folder if it doesn't exist
			System.IO.Directory.CreateDirectory(folder);
			
			// Count total files of same size, in case size has changed during previous session
			string screenshotString = string.Format("screen_{0}x{1}*.{2}", width, height, format.ToString().ToLower());
			// Starts numbering after the existing files of this size and format. With 3 files
			// "screen_750x1334_*.png" present, the next name is screen_750x1334_3.png.
			this.counter = System.IO.Directory.GetFiles(folder, screenshotString, System.IO.SearchOption.TopDirectoryOnly).Length;
		}
		
		// Use incrementing counter to ensure unique filename (not name of time which hitches each string operation)
		string filename = string.Format("{0}/screen_{1}x{2}_{3}.{4}", folder, width, height, counter, format.ToString().ToLower());
		counter++;
		
		return filename;
	}
}
