/*
 * Sets the attached camera's orthographic size once at start from its aspect ratio, so wider
 * screens get a smaller size.
 */
using UnityEngine;

public class Camera2DResolution : MonoBehaviour
{
    private Camera mCam;

    private void Start()
    {
        mCam = GetComponent<Camera>();
        Debug.Log(mCam.aspect);
        // Thresholds are tested widest first and the first match wins: a 16:9 screen (aspect about
        // 1.78) passes none of the checks above and gets 8.2.
        if (mCam.aspect > 2.2f)
        {
            mCam.orthographicSize = 6.5f;
        }
        else if (mCam.aspect > 2.1f)
        {
            mCam.orthographicSize = 6.8f;
        }
        else if (mCam.aspect >= 2)
        {
            mCam.orthographicSize = 7.2f;
        }
        else if (mCam.aspect >= 1.7f)
        {
            mCam.orthographicSize = 8.2f;
        }
        else if (mCam.aspect >= 1.6f)
        {
            mCam.orthographicSize = 9.3f;
        }
        else if (mCam.aspect >= 1.5f)
        {
            mCam.orthographicSize = 10f;
        }
        else
        {
            mCam.orthographicSize = 11;
        }
    }
}
