/*
 * Fills one result cell with a song's title, album name and artwork, and shows the two store
 * buttons only when the entry has a collection id. LoadQnObj keeps the entry in curQnObj, which
 * both button handlers later read to build their URLs, so it must run before either button is
 * pressed. The artwork downloads in a coroutine, so the text appears at once and the picture
 * arrives later or not at all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SongDetailCell : MonoBehaviour{
	
	private const string itunesAffiliateID = "YOUR_ITUNES_AFFILIATE_ID";
	private const string evCat = "GameOver";
	
	public Text songText;
	public Text albumText;
	public Image albumArt;	
	public GameObject affItunes;
	public GameObject affMusic;

	private QnsModel.Branch curQnObj;

	public void LoadQnObj(QnsModel.Branch newQnObj){
		curQnObj = newQnObj;

        songText.text = curQnObj.song;
        albumText.text = curQnObj.collection;

        StartCoroutine(LoadIcon(curQnObj.artworkUrl, albumArt));

        // A null or empty collection id hides both store buttons, because the store URL is built
        // from this id; the case is also logged to analytics.
        if (curQnObj.ituneCollectionId == null || curQnObj.ituneCollectionId.Length <= 0) {
			LCAnalytics.Event (evCat, "iTunes NA");
			affItunes.gameObject.SetActive(false);
			affMusic.gameObject.SetActive(false);
		}
		else {
			affItunes.gameObject.SetActive(true);
			affMusic.gameObject.SetActive(true);
		}
	}

	IEnumerator LoadIcon( string url, Image imageComponent ){
        // A null or empty URL leaves the current sprite unchanged.
        if (url == null || url.Length <= 0) {
            yield return null;
        }
        else {
            WWW imageURLWWW = new WWW(url);
            yield return(imageURLWWW);

            // The 2x2 size is only a start, since LoadImage resizes the texture to the downloaded
            // image; on a download or decode failure the unused texture is destroyed.
            Texture2D texture = new Texture2D(2, 2);
            if (imageURLWWW.error == null && texture.LoadImage(imageURLWWW.bytes))
            {
                // The pivot of zero places the sprite's origin at its bottom-left corner.
                imageComponent.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector3.zero);
            }
            else
            {
                Destroy(texture);
            }
            imageURLWWW.Dispose();

            yield return (null);
        }
	}

	public void actAppleMusic(){
		LCAnalytics.Event (evCat, LCAnalytics.acClick, "Apple Music");
		string appURI = appleStoreBaseUrl() + "&app=music" + affiliateStr();
		Debug.Log ("Apple Music: " + appURI);
		Application.OpenURL(appURI);
	}
	
	public void actAppleItunes(){
		LCAnalytics.Event (evCat, LCAnalytics.acClick, "Apple Itunes");
		string appURI = appleStoreBaseUrl() + "&app=itunes" + affiliateStr();
		Debug.Log("Apple Itunes: " + appURI);
		Application.OpenURL(appURI);
	}

	private string appleStoreBaseUrl(){
		return "https://itunes.apple.com/us/album/id" + curQnObj.ituneCollectionId + "?i=" + curQnObj.ituneSongId;
	}

	private string affiliateStr(){
		string platform = Application.platform.ToString();
		// Tags the link with the affiliate id and the running platform's name, for example
		// &ct=Android on an Android build.
		return "&at=" + itunesAffiliateID + "&ct=" + platform;
	}
}
