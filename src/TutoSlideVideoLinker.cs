/*
 * At Awake, picks the tutorial clip for the VideoPlayer on this object by matching VideoFileName
 * against three known names and reading the clip from MainAssetBundleManager.instance.
 */
using System;
using MainAssetBundle;
using UnityEngine;
using UnityEngine.Video;

public class TutoSlideVideoLinker : MonoBehaviour
{
    private const string VideoBasePath = "/Videos/";
    private const string VideoExtension = ".mp4";
    
    public static readonly string TapAnyWhereVideoName = "tap_anywhere";
    public static readonly string NoCircleVideoName = "no_circle";
    public static readonly string NoSwipeVideoName = "no_swipe";

    public string VideoFileName;

    void Awake()
    {
        // Case-sensitive exact match; an unknown name leaves the clip unchanged, and a null
        // VideoFileName throws here.
        if (VideoFileName.Equals(TapAnyWhereVideoName))
        {
            // Needs a VideoPlayer on this same GameObject and a MainAssetBundleManager instance
            // that exists by this Awake.
            gameObject.GetComponent<VideoPlayer>().clip = MainAssetBundleManager.instance.tutoTapAnyWhereVideo;
        }
        else if (VideoFileName.Equals(NoCircleVideoName))
        {
            gameObject.GetComponent<VideoPlayer>().clip = MainAssetBundleManager.instance.tutoNoCircleVideo;
        }
        else if (VideoFileName.Equals(NoSwipeVideoName))
        {
            gameObject.GetComponent<VideoPlayer>().clip = MainAssetBundleManager.instance.tutoNoSwipeVideo;
        }
    }
}
