/*
 * Plays one cross-promotion video as an interstitial and keeps a small on-disk cache of downloaded
 * promo videos. DisplayInterstitial fetches the ad list once, then GetFirstDistantVideo takes the
 * first entry and chooses among three paths: play the cached file, play the clip bundled under
 * Resources, or download the file with LoadCrossPromoFile. Every path that plays a video also
 * loads an end image, which replaces the video when a non-looping clip finishes. The link-keyed
 * dictionary is read from a JSON file in Awake and rewritten after each play or download.
 * _shouldDisplayAfterLoad and _isCanceled are shared by the pending callbacks and coroutines so
 * that a cancelled or finished request shows nothing later.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace FenroVioAds {

  public class CrossPromoInterstitialManager : MonoBehaviour {
    /// <summary>
    /// Cache cap enforced in AddNewVideoToDatas by evicting the least recently played entry.
    /// </summary>
    private const int MAX_LOCAL_VIDEOS = 3;

    // Used to include purposely a dead link
    private const string LOCAL_VIDEO_URL = "local_video";
    /// <summary>
    /// Redirect and end image given to the bundled clip's object in PlayEmbeddedVideo.
    /// </summary>
    private const string LOCAL_VIDEO_REDIRECT = "http://redirect.example/";
    private const string LOCAL_IMAGE_LINK = "https://i.pinimg.com/736x/ff/2e/54/ff2e54f2ca5c09a877fb04d84bc562a4--lisa-frank-rainbow-unicorn.jpg";

    private const string RootURL = "https://ads-backend.example/v2/ad";

    /// <summary>
    /// Appended to Application.persistentDataPath in Awake, so the leading slash supplies the path
    /// separator.
    /// </summary>
    private const string CacheCrossPromoDataFile = "/cross-promo-data";

    private string _crossPromoDataFilePath;

    public VideoPlayer VideoPlayer;

    public GameObject VideoContainer;

    public Image EndImage;

    public event OnCrossPromoClosed OnCrossPromoClosedEvent;
    public event OnCrossPromoDisplay OnCrossPromoDisplayEvent;
    public event OnCrossPromoFailure OnCrossPromoFailureEvent;

    /// <summary>
    /// Cached promos keyed by their remote link, which is also the download URL; each value's
    /// local_url points at the saved file.
    /// </summary>
    private Dictionary<string, CrossPromoObject> _crossPromoDictionary;

    /// <summary>
    /// True while a display request is still waiting for data; PlayVideo clears it so a late
    /// download does not play a second time.
    /// </summary>
    private bool _shouldDisplayAfterLoad;

    private bool _isLoadingAdList;
    private bool _isCanceled;

    private CrossPromoListContainer _distantVideoListContainer;

    private CrossPromoObject _selectedCrossPromoVideoToDisplay;

    /// <summary>
    /// Kept so CancelCrossPromoDisplay can stop the list request and the download coroutine.
    /// </summary>
    private IEnumerator GetAdListCoroutine;
    private IEnumerator GetFirstDistantVideoCoroutine;

    private void Awake() {
      // Any playback error hides the container and raises the failure event through OnFailure.
      VideoPlayer.errorReceived += (videoPlayer, error) => {
        OnFailure();
      };
      // A looping clip never swaps; a non-looping one is replaced by the end image when it reaches
      // its end.
      VideoPlayer.loopPointReached += (videoPlayer) => {
        if (!videoPlayer.isLooping) {
          VideoPlayer.gameObject.SetActive(false);
          EndImage.gameObject.SetActive(true);
        }
      };

      _crossPromoDataFilePath = Application.persistentDataPath + CacheCrossPromoDataFile;
      if (!File.Exists(_crossPromoDataFilePath)) {
        _crossPromoDictionary = new Dictionary<string, CrossPromoObject>();
      } else {
        // An unreadable or malformed cache file falls back to an empty cache; entries with a null
        // link are skipped, and a repeated link keeps the last entry.
        _crossPromoDictionary = new Dictionary<string, CrossPromoObject>();
        try {
          CrossPromoListContainer savedData = JsonUtility.FromJson<CrossPromoListContainer>(File.ReadAllText(_crossPromoDataFilePath));
          if (savedData != null && savedData.ads != null) {
            foreach (CrossPromoObject savedVideo in savedData.ads) {
              if (savedVideo != null && savedVideo.link != null) {
                _crossPromoDictionary[savedVideo.link] = savedVideo;
              }
            }
          }
        } catch (Exception) {
          _crossPromoDictionary = new Dictionary<string, CrossPromoObject>();
        }
      }
    }

    /// <summary>
    /// Clears any earlier cancel, then plays from the stored list, lets an in-flight fetch finish
    /// and play, or starts the fetch.
    /// </summary>
    public void DisplayInterstitial() {
      _isCanceled = false;
      _shouldDisplayAfterLoad = true;
      if (_distantVideoListContainer != null) {
        GetFirstDistantVideo();
      } else if (_isLoadingAdList) {
        _shouldDisplayAfterLoad = true;
      } else {
        _shouldDisplayAfterLoad = true;
        GetAdList();
      }
    }

    /// <summary>
    /// Expects a promo to be on screen, since only PlayVideo and PlayEmbeddedVideo set the selected
    /// object.
    /// </summary>
    public void OnRedirectClicked() {
      Application.OpenURL(_selectedCrossPromoVideoToDisplay.redirect_link);
      SendClickedEvent();
    }

    /// <summary>
    /// Stopping the coroutines alone is not enough: the list callback also checks _isCanceled in
    /// case it still runs.
    /// </summary>
    public void CancelCrossPromoDisplay() {
      _shouldDisplayAfterLoad = false;
      _isCanceled = true;

      if (GetAdListCoroutine != null) {
        StopCoroutine(GetAdListCoroutine);
      }
      if (GetFirstDistantVideoCoroutine != null) {
        StopCoroutine(GetFirstDistantVideoCoroutine);
      }
    }

    /// <summary>
    /// Reports the dismissal, including whether the video was still showing rather than the end
    /// image.
    /// </summary>
    public void CloseInterstitial() {
      VideoPlayer.Stop();
      VideoContainer.SetActive(false);
      OnVideoClosed(_selectedCrossPromoVideoToDisplay.link);
      SendDismissEvent();
    }

    private void GetAdList() {
      _isLoadingAdList = true;

      // The request coroutine is stored before StartCoroutine so that it can be stopped later; the
      // callback clears the loading flag before the cancel check.
      GetAdListCoroutine = User.UserManager.GetInstance().SocialModule.gameQuery.GET(RootURL, (GamesQueryResult.Result result) => {
        _isLoadingAdList = false;
        if (_isCanceled) {
          return;
        }

        if (result.isSuccess) {
          // A parsed list is stored even when it has no ads, so later calls skip the fetch and
          // fail in GetFirstDistantVideo; a failed request stores nothing, and the next call
          // fetches again.
          _distantVideoListContainer = JsonUtility.FromJson<CrossPromoListContainer>(result.responseString);
          if (_distantVideoListContainer == null || _distantVideoListContainer.ads == null || _distantVideoListContainer.ads.Length == 0) {
            OnFailure();
          } else {
            GetFirstDistantVideo();
          }
        } else {
          OnFailure();
        }
      }, null);
      StartCoroutine(GetAdListCoroutine);
    }

    /// <summary>
    /// Uses only the first ad. It returns true once one of the three branches runs and false when
    /// the list is empty or the request was cancelled.
    /// </summary>
    private bool GetFirstDistantVideo() {
      if (_isCanceled) {
        return false;
      }

      var distantVideos = _distantVideoListContainer.ads;
      if (distantVideos != null && distantVideos.Length != 0) {
        var distantVideo = distantVideos[0];
        // Cached file: the server copy refreshes the image and redirect links before play, and the
        // cache is saved with the new links and play time.
        if (_crossPromoDictionary.ContainsKey(distantVideo.link) && _shouldDisplayAfterLoad) {
          _crossPromoDictionary[distantVideo.link].image_link = distantVideo.image_link;
          _crossPromoDictionary[distantVideo.link].redirect_link = distantVideo.redirect_link;
          PlayVideo(_crossPromoDictionary[distantVideo.link]);
          StartCoroutine(LoadEndImage(_crossPromoDictionary[distantVideo.link]));
          SaveCurrentCrossVideoData();
        } else if (distantVideo.link == LOCAL_VIDEO_URL && _shouldDisplayAfterLoad) {
          PlayEmbeddedVideo();
        } else {
          // Anything else, including a cached link when no display is pending, goes to a fresh
          // download.
          GetFirstDistantVideoCoroutine = LoadCrossPromoFile(distantVideo);
          StartCoroutine(GetFirstDistantVideoCoroutine);
        }
        return true;
      }

      if (_shouldDisplayAfterLoad) {
        OnFailure();
      }
      return false;
    }

    private IEnumerator LoadCrossPromoFile(CrossPromoObject crossPromoObject) {
      // WWW may follow redirects; the file name below comes from its final url.
      WWW fileLoader = new WWW(crossPromoObject.link);
      yield return fileLoader;

      if (!string.IsNullOrEmpty(fileLoader.error)) {
        OnFailure();
        yield break;
      }

      // A random number below 99999 is prefixed to the last path segment, e.g. ".../promo.mp4"
      // with 4217 becomes "4217promo.mp4".
      System.Random rnd = new System.Random();
      string[] fileUrl = fileLoader.url.Split('/');
      string fileName = rnd.Next(99999) + fileUrl[fileUrl.Length - 1];
      string filePath = Application.persistentDataPath + "/" + fileName;

      // Responses under 200000 bytes count as a failure, and nothing is written to disk or cached.
      if (fileLoader.bytes.Length < 200000) {
        OnFailure(); // Means the file is probably compressed
        yield break;
      }

      using (FileStream file = File.OpenWrite(filePath)) {
        file.Write(fileLoader.bytes, 0, fileLoader.bytes.Length);
      }

      crossPromoObject.local_url = filePath;
      // Registered in the cache before playback, which may evict and delete an older file.
      AddNewVideoToDatas(crossPromoObject);

      // The file is kept and cached even when display was cancelled meanwhile, so a later request
      // can use it.
      if (_shouldDisplayAfterLoad && !_isCanceled) {
        PlayVideo(crossPromoObject);
        yield return StartCoroutine(LoadEndImage(crossPromoObject));
      }

      SaveCurrentCrossVideoData();
    }

    private IEnumerator LoadEndImage(CrossPromoObject crossPromoObject) {
      // On error the previous sprite stays on EndImage.
      WWW imageLoader = new WWW(crossPromoObject.image_link);
      yield return imageLoader;

      if (!string.IsNullOrEmpty(imageLoader.error)) {
        // just to keep last frame
        yield break;
      }

      // The sprite covers the whole texture, with its pivot at the bottom-left corner.
      EndImage.sprite = Sprite.Create(
          imageLoader.texture,
          new Rect(0, 0, imageLoader.texture.width, imageLoader.texture.height),
          new Vector2((float)0.0, (float)0.0)
        );
      EndImage.preserveAspect = true;
    }

    private void PlayEmbeddedVideo() {
      // Not added to the cache; its link is the LOCAL_VIDEO_URL marker that GetFirstDistantVideo
      // tests for.
      var crossPromoObject = new CrossPromoObject("local", LOCAL_VIDEO_URL, LOCAL_VIDEO_REDIRECT, LOCAL_IMAGE_LINK, LOCAL_VIDEO_URL, 0);

      _selectedCrossPromoVideoToDisplay = crossPromoObject;
      OnVideoDisplayed(_selectedCrossPromoVideoToDisplay.link);
      VideoContainer.gameObject.SetActive(true);
      VideoPlayer.gameObject.SetActive(true);
      EndImage.gameObject.SetActive(false);

      // Plays the clip named "cross_promo" from Resources; isLooping is false, so the end image
      // follows the clip.
      VideoPlayer.clip = Resources.Load("cross_promo") as VideoClip;
      VideoPlayer.isLooping = false;
      VideoPlayer.Play();
      StartCoroutine(LoadEndImage(crossPromoObject));
      SendDisplayEvent();
    }

    private void PlayVideo(CrossPromoObject crossPromoObject) {
      _selectedCrossPromoVideoToDisplay = crossPromoObject;

      OnVideoDisplayed(_selectedCrossPromoVideoToDisplay.link);

      VideoContainer.gameObject.SetActive(true);
      VideoPlayer.gameObject.SetActive(true);
      EndImage.gameObject.SetActive(false);
      VideoPlayer.url = _selectedCrossPromoVideoToDisplay.local_url;
      // A promo without an end image loops, because the loop-end handler in Awake only swaps to
      // the image when not looping.
      VideoPlayer.isLooping = string.IsNullOrEmpty(crossPromoObject.image_link);
      VideoPlayer.Play();
      _shouldDisplayAfterLoad = false;

      // The play time is stored as whole seconds since a fixed UTC epoch, cast to int;
      // AddNewVideoToDatas compares these values for eviction.
      DateTime epochStart = new System.DateTime(2010, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

      crossPromoObject.lastPlayedTimeStamp = timestamp;

      SendDisplayEvent();
    }

    /// <summary>
    /// The new object is stamped before the eviction scan, but it is not yet in the dictionary, so
    /// it can never be the one evicted.
    /// </summary>
    private void AddNewVideoToDatas(CrossPromoObject crossPromoObject) {
      DateTime epochStart = new System.DateTime(2010, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

      crossPromoObject.lastPlayedTimeStamp = timestamp;

      // Eviction picks the entry with the lowest stamp, the one played longest ago.
      if (_crossPromoDictionary.Count >= MAX_LOCAL_VIDEOS) {
        // Example with three cached entries stamped 100, 250 and 400: the 100 entry is chosen, its
        // file is deleted and its key removed, then the new one is added, leaving three.
        string linkToRemove = string.Empty;
        int lowestTimeStamp = int.MaxValue;
        foreach (CrossPromoObject localVideo in _crossPromoDictionary.Values) {
          if (localVideo.lastPlayedTimeStamp < lowestTimeStamp) {
            linkToRemove = localVideo.link;
            lowestTimeStamp = localVideo.lastPlayedTimeStamp;
          }
        }
        File.Delete(_crossPromoDictionary[linkToRemove].local_url);
        _crossPromoDictionary.Remove(linkToRemove);
      }

      _crossPromoDictionary.Add(crossPromoObject.link, crossPromoObject);
    }

    // Save Data Video Files
    private void SaveCurrentCrossVideoData() {
      // Rewrites the whole cache file in the same shape that Awake reads back.
      CrossPromoListContainer savedData = new CrossPromoListContainer();
      savedData.ads = new List<CrossPromoObject>(_crossPromoDictionary.Values).ToArray();
      File.WriteAllText(_crossPromoDataFilePath, JsonUtility.ToJson(savedData));
    }

    /// <summary>
    /// Hides the container before notifying listeners, so a failed attempt leaves nothing on
    /// screen.
    /// </summary>
    private void OnFailure() {
      VideoContainer.SetActive(false);
      if (OnCrossPromoFailureEvent != null) {
        OnCrossPromoFailureEvent();
      }
    }

    /// <summary>
    /// Listeners receive the promo's link as its id.
    /// </summary>
    private void OnVideoClosed(string id) {
      if (OnCrossPromoClosedEvent != null) {
        OnCrossPromoClosedEvent(id);
      }
    }

    private void OnVideoDisplayed(string id) {
      if (OnCrossPromoDisplayEvent != null) {
        OnCrossPromoDisplayEvent(id);
      }
    }

    private void SendDisplayEvent() {
      ApplicationGraph.GetLtvEventSender().SendCrossPromoVideoDisplayedEvent(_selectedCrossPromoVideoToDisplay.id);
    }

    private void SendClickedEvent() {
      // The second argument is true when the click happened while the video was showing, i.e.
      // before the end image appeared.
      ApplicationGraph.GetLtvEventSender().SendCrossPromoVideoClickedEvent(_selectedCrossPromoVideoToDisplay.id, !EndImage.IsActive());
    }

    private void SendDismissEvent() {
      ApplicationGraph.GetLtvEventSender().SendCrossPromoVideoDismissedEvent(_selectedCrossPromoVideoToDisplay.id, !EndImage.IsActive());
    }

    /// <summary>
    /// JSON shape {"ads":[...]}, used for both the server response and the cache file.
    /// </summary>
    [Serializable]
    private class CrossPromoListContainer {
      public CrossPromoObject[] ads;
    }

    /// <summary>
    /// JsonUtility maps the JSON keys to these field names, hence the snake_case fields.
    /// </summary>
    [Serializable]
    class CrossPromoObject {
      public CrossPromoObject(string id, string link, string redirectLink, string imageLink, string localUrl, int lastPlayedTimeStamp) {
        this.id = id;
        this.link = link;
        this.redirect_link = redirectLink;
        this.image_link = imageLink;
        this.local_url = localUrl;
        this.lastPlayedTimeStamp = lastPlayedTimeStamp;
      }

      public string id;
      public string link;
      public string redirect_link;
      public string image_link;
      public string local_url;

      /// <summary>
      /// Seconds since the epoch used in PlayVideo; the lowest value is evicted first.
      /// </summary>
      public int lastPlayedTimeStamp;
    }
  }
}
