using UnityEngine; 
using System.Collections;

public class ScreenshotUtils 
{
    public static Texture2D GetScreenshot(Camera targetCamera, int width, int height) 
    {
        RenderTexture rt = new RenderTexture(width, height, 24);
        // RGB24 carries no alpha channel.
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);

        // The camera keeps this aspect after the call.
        targetCamera.aspect = (float)width / height;
        targetCamera.targetTexture = rt;
        targetCamera.Render();
        // Detached right after rendering, so the camera draws to the screen again.
        targetCamera.targetTexture = null; 
        RenderTexture.active = rt;

        // Read pixels will read from the currently active render texture.
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        screenShot.Apply(); 
        RenderTexture.active = null;
        // Only the render texture is destroyed here. The returned Texture2D belongs to the caller.
        GameObject.Destroy(rt);

        return screenShot;
    }

    public static IEnumerator GetScreenshotAsync(Camera targetCamera, int width, int height, System.Action<Texture2D> callback) {
        // Waits until the frame's rendering is done. This must run through StartCoroutine.
        yield return new WaitForEndOfFrame(); 

        RenderTexture rt = new RenderTexture(width, height, 24);
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);

        targetCamera.aspect = (float)width / height;
        targetCamera.targetTexture = rt;
        targetCamera.Render();
        targetCamera.targetTexture = null; 
        RenderTexture.active = rt;

        // Read pixels will read from the currently active render texture.
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        screenShot.Apply(); 
        RenderTexture.active = null;
        GameObject.Destroy(rt);

        if (callback != null) {
            callback(screenShot);
        }
    }
}
