/*
 * Walks the player through picking a language, one or more eras and a topic, then opens the quiz
 * scene. Update runs a request state machine: an API state is dispatched once, the field then
 * holds WAITING until a coroutine sets NONE on success or the same API state to retry, and a
 * 20-second timeout or three failures stop the step. Languages come from a static cache or a
 * signed GET, eras from the chosen language's own list, and topics from another signed GET. Each
 * step rebuilds one scroll list from a prefab, ChangeState swaps the visible panels, and picks are
 * stored in static fields on the model classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Net;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class GameBuilder : MonoBehaviour {
  
  //------------------------------------------------- API State

  enum GBRestState { SETUP, NONE, WAITING, LANGUAGE_API, ERA_API, TOPIC_API }
  /// <summary>
  /// Holds the API state that was dispatched last, so the timeout in Update can put it back and
  /// send the same request again.
  /// </summary>
  GBRestState prevAPIState = GBRestState.NONE;
  /// <summary>
  /// Counts consecutive failed or timed-out attempts of the current request; success, a cache hit,
  /// the era step and the give-up branch set it back to 0.
  /// </summary>
  int apiRetries = 0;
  
  //------------------------------------------------- Analytics

  private const string evCat = "GameBuilder";
  
  //------------------------------------------------- UI
  
  public bl_LoadingEffect loadingIndicator;
  public Text errorsg;
  public Text title;
  public GameObject prefabLang;
  public GameObject prefabEra;
  public GameObject prefabTopic;
  
  /// <summary>
  /// Which picker is on screen, kept apart from curRestState, which tracks requests; the reselect
  /// buttons read it to decide whether going back is allowed.
  /// </summary>
  enum GBState { NONE, SELECT_LANGUAGE, SELECT_ERA, SELECT_TOPIC }
  GBState curState = GBState.NONE;
  GBRestState curRestState = GBRestState.NONE;

  public Button btnCancel;
  public RectTransform selectedLang, selectedEra;
  public Text textSelectedLang, textSelectedEra;
  public RectTransform footerEra, scrollLang, scrollEra, scrollTopic;

  //------------------------------------------------- 

  float apiWaitingTime = 0;
  /// <summary>
  /// True while a download runs; language and era taps are ignored while it is set, and
  /// DownloadLangs will not start a second request.
  /// </summary>
  bool isLoading = false;

  LanguageModel.Root listDataLangs;


  EraModel.Root listDataEras;
  /// <summary>
  /// Era cells in the same order as listDataEras.eras, so an era's index in that list finds its
  /// cell in eraSelected.
  /// </summary>
  List<GBEraCell> listCellsEras;

  TopicModel.Root listDataTopics;

  //------------------------------------------------- Basic Setup

  void Start () {
    LCAnalytics.Event (LCAnalytics.catPageView, evCat, "Start");
    curState = GBState.NONE;
    errorsg.gameObject.SetActive (false);
    // SETUP lets the first Update reset the panels and hide the error text, and the language
    // request is dispatched on the frame after.
    curRestState = GBRestState.SETUP;
  }
  
  void Update () {
    // The field is copied into a local so the switch below still dispatches the API state read
    // this frame, even though the field is set to WAITING at once; for example LANGUAGE_API leaves
    // the field at WAITING and starts DownloadLangs in the same frame.
    GBRestState curRestState = this.curRestState;
    if (curRestState != GBRestState.NONE && curRestState != GBRestState.WAITING && curRestState != GBRestState.SETUP) {
      prevAPIState = curRestState;
      this.curRestState = GBRestState.WAITING;
      // Attempts run with apiRetries at 0, 1 and 2, and each failure adds 1; on reaching 3 the
      // local and the field both become NONE, so nothing is dispatched and the error text is shown
      // instead.
      if (apiRetries >= 3) {
        Dictionary<string,object> evParams = new Dictionary<string,object>();
        evParams.Add ("RestState", prevAPIState.ToString());
        LCAnalytics.Event (LCAnalytics.catApi, evCat, "Retry Over", evParams);
        this.curRestState = GBRestState.NONE;
        curRestState = GBRestState.NONE;
        errorsg.gameObject.SetActive (true);
        apiRetries = 0;
      }
    }
    switch (curRestState) {
      case GBRestState.SETUP:
        ChangeState (GBState.NONE);
        errorsg.gameObject.SetActive (false);
        this.curRestState = GBRestState.LANGUAGE_API;
        break;
      case GBRestState.WAITING:
        // apiWaitingTime is cleared whenever an API state is dispatched, so this measures seconds
        // since the current request began.
        apiWaitingTime += Time.deltaTime;
        if (apiWaitingTime > 20) {
          LCAnalytics.Event (LCAnalytics.catApi, evCat, "Retry " + apiRetries);
          // StopAllCoroutines ends the running download before it can change state itself, along
          // with any icon loads still in flight; this branch then counts the retry and restores
          // the API state so the next frame sends the request again.
          StopAllCoroutines ();
          UpdateLoadingStatus (false);
          apiRetries++;
          this.curRestState = prevAPIState;
        }
        break;
      case GBRestState.LANGUAGE_API:
        LCAnalytics.Event (evCat, "Language", "Start");
        apiWaitingTime = 0;
        // A language list kept in the static cache by an earlier download is reused without a
        // request, and the step finishes in the same frame.
        if (LanguageModel.cachedData != null) {
          LCAnalytics.ApiEvent ("Langs", "Use PreCache");
          this.curRestState = GBRestState.NONE;
          apiRetries = 0;
          listDataLangs = LanguageModel.cachedData;
          SetupLanguageUIPostDownload ();
        } else {
          StartCoroutine (DownloadLangs ());
        }
        break;
      case GBRestState.ERA_API:
        LCAnalytics.Event (evCat, "Era", "Start");
        apiWaitingTime = 0;
        // Eras need no request because the chosen language already carries them, so the field goes
        // straight to NONE instead of staying WAITING.
        this.curRestState = GBRestState.NONE;
        apiRetries = 0;
        EraModel.Root erasData = new EraModel.Root ();
        erasData.eras = LanguageModel.selData.eras;
        ProcessEras (erasData);
        break;
      case GBRestState.TOPIC_API:
        LCAnalytics.Event (evCat, "Topic", "Start");
        apiWaitingTime = 0;
        // The field stays WAITING until DownloadTopics sets NONE or TOPIC_API, or the 20-second
        // timeout fires.
        StartCoroutine (DownloadTopics ());
        break;
    }
  }

  public void actCancel() {
    LCAnalytics.Event (evCat, LCAnalytics.acClick, "Cancel");
    // Hands over to Landing.Show without clearing any selection already stored on the models.
    Landing.Show ();
  }

  /// <summary>
  /// Keeps the local flag and the loading effect in step; each download sets it true before its
  /// request and false after, and the timeout branch clears it too.
  /// </summary>
  public void UpdateLoadingStatus(bool show) {
    this.isLoading = show;
    this.loadingIndicator.isLoading = show;
  }

  //------------------------------------------------- Basic Setup
  
  public static void Show() {
    LCAnalytics.Event (LCAnalytics.catPageView, evCat, "Show");
    // Loads the builder scene by name, replacing the current scene, after which Start runs the
    // flow again from SETUP.
    SceneManager.LoadScene ("PhGameBuilder");
  }

  //------------------------------------------------- UI

  void UpdateSelectedText() {
    // Falls back to an empty label when no language is chosen, as after DownloadLangs clears
    // selData.
    if (LanguageModel.selData != null) {
      this.textSelectedLang.text = LanguageModel.selData.value;
    } else {
      this.textSelectedLang.text = string.Empty;
    }
    this.textSelectedEra.text = EraModel.selErasText ();
  }
  
  /// <summary>
  /// Each state sets every panel explicitly and shows at most one scroll list, so the result does
  /// not depend on the state before; SELECT_ERA adds the language summary and era footer, and
  /// SELECT_TOPIC shows both summaries.
  /// </summary>
  void ChangeState(GBState newState) {
    this.curState = newState;
    switch (newState) {
      case GBState.NONE:
        LCAnalytics.Event (evCat, "State Change", "New Game");
        this.title.text = "New Game";
        this.selectedLang.gameObject.SetActive(false);
        this.selectedEra.gameObject.SetActive(false);
        this.footerEra.gameObject.SetActive(false);
        this.scrollLang.gameObject.SetActive(false);
        this.scrollEra.gameObject.SetActive(false);
        this.scrollTopic.gameObject.SetActive(false);
        break;
      case GBState.SELECT_LANGUAGE:
        LCAnalytics.Event (evCat, "State Change", "Language");
        this.title.text = "Language";
        this.selectedLang.gameObject.SetActive(false);
        this.selectedEra.gameObject.SetActive(false);
        this.footerEra.gameObject.SetActive(false);
        this.scrollLang.gameObject.SetActive(true);
        this.scrollEra.gameObject.SetActive(false);
        this.scrollTopic.gameObject.SetActive(false);
        break;
      case GBState.SELECT_ERA:
        LCAnalytics.Event (evCat, "State Change", "Era");
        this.title.text = "Era(s)";
        this.selectedLang.gameObject.SetActive(true);
        this.selectedEra.gameObject.SetActive(false);
        this.footerEra.gameObject.SetActive(true);
        this.scrollLang.gameObject.SetActive(false);
        this.scrollEra.gameObject.SetActive(true);
        this.scrollTopic.gameObject.SetActive(false);
        break;
      case GBState.SELECT_TOPIC:
        LCAnalytics.Event (evCat, "State Change", "Topic");
        this.title.text = "Topic";
        this.selectedLang.gameObject.SetActive(true);
        this.selectedEra.gameObject.SetActive(true);
        this.footerEra.gameObject.SetActive(false);
        this.scrollLang.gameObject.SetActive(false);
        this.scrollEra.gameObject.SetActive(false);
        this.scrollTopic.gameObject.SetActive(true);
        break;
    }
    UpdateSelectedText ();
  }
  
  //------------------------------------------------- Download Langs Pack

  IEnumerator DownloadLangs() {
    string evAction = "Langs"; 
    LCAnalytics.ApiEvent (evAction, "Start");
    // A request already running is not duplicated; the field stays WAITING, so the timeout in
    // Update retries after 20 seconds.
    if (isLoading) {
      LCAnalytics.ApiEvent(evAction,"Ignore");
      yield break;
    }
    // Clears the previous pick so the summary label and the era step cannot use a language from an
    // older list.
    LanguageModel.selData = null;
    UpdateLoadingStatus (true);
    string url = CrudUtil.READ_ALL (LanguageModel.APIPATH);
    DateTime start_date = DateTime.UtcNow;
    string random =  "585850e1ac051";
    // Quoted slashes keep a literal '/' whatever the culture's date separator, giving two-digit
    // month, day and year with 24-hour time and then ' GMT'; the same string goes into the Date
    // header and into the hash, so the two must match.
    string dateString = start_date.ToString("MM'/'dd'/'yy HH:mm:ss") + " GMT";
    // CrudUtil.encryptedVal computes the hash from the URL, the date string and the fixed value in
    // random, and the Authorization header carries that value and the hash together.
    string base64Hash = CrudUtil.encryptedVal(new Uri(url), dateString, random);
    Dictionary<string, string> headers = new Dictionary<string, string>();
    headers.Add("Accept", "application/json");
    headers.Add("Date", dateString);
    headers.Add("Authorization", "HmacSHA512 Ixvenex:" + random + ":" + base64Hash);
    WWW www = new WWW(url, null, headers);
    yield return www;
    bool isSuccess = false;
    if (www.error==null) {
      if (www != null) {
        if (ProcessDownloadedLangs(www.text)) { isSuccess = true; LCAnalytics.ApiEvent(evAction,"Success"); }
        else LCAnalytics.ApiEvent(evAction,"Error Data");
      } else { LCAnalytics.ApiEvent(evAction,"Error No WWW"); };
    } else {
      Debug.Log("WWW Error: "+ www.error); LCAnalytics.ApiEvent(evAction,"Error WWW");
    }
    www.Dispose();
    UpdateLoadingStatus (false);
    // A failure leaves LANGUAGE_API in the field so Update dispatches it again next frame, with
    // apiRetries raised toward the limit of 3.
    if (!isSuccess) {
      apiRetries++; curRestState = GBRestState.LANGUAGE_API;
    } else {
      apiRetries = 0; curRestState = GBRestState.NONE;
    }
  }
  
  /// <summary>
  /// Only a null parse result counts as bad data; a parsed list is cached so later visits skip the
  /// request, and is then turned into cells.
  /// </summary>
  bool ProcessDownloadedLangs(string textData) {
    Debug.Log ("Langs read: " + textData);
    listDataLangs = JsonUtility.FromJson<LanguageModel.Root> (textData);
    if (listDataLangs == null) {
      return false;
    }
    
    LanguageModel.cachedData = listDataLangs;
    
    SetupLanguageUIPostDownload ();
    
    return true;
  }
  
  void SetupLanguageUIPostDownload() {    
    // Destroy is deferred to the end of the frame, so old cells linger until then while the new
    // ones are added.
    foreach (Transform child in this.scrollLang.transform)
      GameObject.Destroy(child.gameObject);
    
    // Only enabled languages with at least one era get a cell, since picking a language leads
    // straight to its era list.
    foreach (LanguageModel.Branch item in listDataLangs.languages)
    if (item.enableFlag && item.eras.Count > 0) {
      LanguageModel.Branch curObj = item;
      GameObject newItem = Instantiate(prefabLang);
      RectTransform added_view = newItem.transform as RectTransform;
      Button btn = added_view.gameObject.GetComponent<Button>();
      // The lambda captures the per-item copy so each button passes its own row to langSelected.
      btn.onClick.AddListener(() => { langSelected(curObj); });
      // The prefab must have the Image on child 0 and the Text on child 1; the era and topic lists
      // rely on the same layout.
      RectTransform imgview = added_view.GetChild(0) as RectTransform;
      Image img = imgview.GetComponent<Image>();
      StartCoroutine(LoadIcon(item.image, img));
      RectTransform titleview = added_view.GetChild(1) as RectTransform;
      Text titleTxt = titleview.GetComponent<Text>();
      titleTxt.text = item.value;
      // Passing false keeps the prefab's own local layout values under the scroll content.
      added_view.transform.SetParent(this.scrollLang, false);
    }
    ChangeState (GBState.SELECT_LANGUAGE);
  }

  //------------------------------------------------- Lang Selection
  
  void langSelected(LanguageModel.Branch rowObj) {
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_2);
    if (isLoading) {
      LCAnalytics.Event (evCat, LCAnalytics.acClick, "Lang Deny");
      return;
    }
    try {
      Dictionary<string,object> evParams = new Dictionary<string, object>();
      // Any exception while building or sending the event is only logged, and the selection still
      // goes through.
      evParams.Add ("IID", rowObj.id.ToString());
      evParams.Add ("IVAL", rowObj.value);
      LCAnalytics.Event (evCat, LCAnalytics.acClick, "Lang", evParams);
    } catch {
      Debug.Log ("eraSelected Language Error");
    }
    LanguageModel.selData = rowObj;
    
    // Update picks this up on the next frame and builds the era list from the language just
    // stored.
    this.curRestState = GBRestState.ERA_API;
  }
  
  //------------------------------------------------- Download Era Pack
  
  IEnumerator DownloadEras() {
    string evAction = "Era";
    LCAnalytics.ApiEvent(evAction, "Start");
    // Clears the cached eras, any era picks and the existing era cells before the request.
    EraModel.cachedData = null;
    EraModel.selDatas = new List<EraModel.Branch> ();
    foreach (Transform child in this.scrollEra.transform)
      GameObject.Destroy(child.gameObject);
    UpdateLoadingStatus (true);
    // The URL is built from the chosen language's id, so LanguageModel.selData must be set first.
    string url = CrudUtil.GENERAL (EraModel.APIPATH_LANGUAGE + "/" + LanguageModel.selData.id);
    DateTime start_date = DateTime.UtcNow;
    string random =  "585850e1ac051";
    string dateString = start_date.ToString("MM'/'dd'/'yy HH:mm:ss") + " GMT";
    string base64Hash = CrudUtil.encryptedVal(new Uri(url), dateString, random);
    Dictionary<string, string> headers = new Dictionary<string, string>();
    headers.Add("Accept", "application/json");
    headers.Add("Date", dateString);
    headers.Add("Authorization", "HmacSHA512 Ixvenex:" + random + ":" + base64Hash);
    WWW www = new WWW(url, null, headers);
    yield return www;
    bool isSuccess = false;
    if (www.error==null) {
      if (www!=null) {
        if (ProcessDownloadedEras(www.text)) {
          LCAnalytics.ApiEvent(evAction, "Success"); isSuccess = true;
        } else {
          LCAnalytics.ApiEvent(evAction, "Error Data");
        }
      } else {
        LCAnalytics.ApiEvent(evAction, "Error No WWW");        
      }
    } else {
      LCAnalytics.ApiEvent(evAction, "Error WWW");
      Debug.Log("WWW Error: "+ www.error);
    }
    UpdateLoadingStatus (false);
    if (!isSuccess) {
      apiRetries++; curRestState = GBRestState.ERA_API;
    } else {
      apiRetries = 0; curRestState = GBRestState.NONE;
    }
  }

  void ProcessEras(EraModel.Root newEraData) {
    listDataEras = newEraData;
    
    foreach (Transform child in this.scrollEra.transform)
      GameObject.Destroy(child.gameObject);
    
    // Every rebuild of the list starts a fresh era selection, so eraNext needs at least one new
    // pick.
    EraModel.selDatas = new List<EraModel.Branch> ();
    EraModel.cachedData = listDataEras;
    
    listCellsEras = new List<GBEraCell> ();
    foreach (EraModel.Branch item in listDataEras.eras) {
      EraModel.Branch curObj = item;
      GameObject newItem = Instantiate(prefabEra);
      RectTransform added_view = newItem.transform as RectTransform;
      Button btn = added_view.gameObject.GetComponent<Button>();
      btn.onClick.AddListener(() => { eraSelected(curObj); });
      RectTransform imgview = added_view.GetChild(0) as RectTransform;
      Image img = imgview.GetComponent<Image>();
      StartCoroutine(LoadIcon(item.image, img));
      RectTransform titleview = added_view.GetChild(1) as RectTransform;
      Text titleTxt = titleview.GetComponent<Text>();
      titleTxt.text = item.value;
      // Added in the same order as listDataEras.eras to keep the index mapping eraSelected relies
      // on; prefabEra must carry a GBEraCell.
      this.listCellsEras.Add (newItem.GetComponent<GBEraCell> ());
      added_view.transform.SetParent(this.scrollEra, false);
    }
    ChangeState (GBState.SELECT_ERA);
  }
  
  bool ProcessDownloadedEras(string textData) {
    listDataEras = JsonUtility.FromJson<EraModel.Root> (textData);
    if (listDataEras == null) {
      return false;
    }

    ProcessEras (listDataEras);

    return true;
  }
  
  //------------------------------------------------- Era Selection
  
  void eraSelected(EraModel.Branch rowObj) {
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_2);
    if (isLoading) {
      LCAnalytics.Event(evCat, LCAnalytics.acClick, "Era Deny");
      return;
    }
    try {
      Dictionary<string,object> evParams = new Dictionary<string, object>();
      evParams.Add ("IID", rowObj.id.ToString());
      evParams.Add ("IVAL", rowObj.value);
      LCAnalytics.Event(evCat, LCAnalytics.acClick, "Era", evParams);
    } catch {
      Debug.Log("eraSelected Analytics Error");
    }
    // A tap toggles: an era already picked is removed, otherwise it is added, so two taps return
    // to the start.
    if (!EraModel.selDatas.Contains (rowObj)) {
      EraModel.selDatas.Add (rowObj);
    } else {
      EraModel.selDatas.Remove (rowObj);
    }
    // isSelected and the tick icon both follow list membership, keeping row, list and cell in
    // agreement.
    rowObj.isSelected = EraModel.selDatas.Contains (rowObj);
    int index = this.listDataEras.eras.IndexOf (rowObj);
    GBEraCell curCell = this.listCellsEras [index];
    curCell.tickIcon.gameObject.SetActive (rowObj.isSelected);
  }
  
  public void eraNext() {
    LCAnalytics.Event (evCat, LCAnalytics.acClick, "Era Next");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    // Moving on needs at least one era; otherwise a toast is shown and the state is left as it is.
    if (EraModel.selDatas != null && EraModel.selDatas.Count > 0) {
      this.curRestState = GBRestState.TOPIC_API;
    } else {
      AlertToast.Show (this, "Select atleast 1 era", transform, AlertToast.Position.Middle);
    }
  }
  
  //------------------------------------------------- Download Topic Pack

  IEnumerator DownloadTopics() {
    string evAction = "Topic";
    LCAnalytics.ApiEvent (evAction, "Start");
    // Drops the old topic list, the old pick and the old cells before the request, so a failed
    // fetch leaves the topic list empty.
    TopicModel.cachedData = null;
    TopicModel.selData = null;
    foreach (Transform child in this.scrollTopic.transform)
      GameObject.Destroy(child.gameObject);
    UpdateLoadingStatus (true);
    // TopicModel.buildFetchApi supplies the path, and the request is signed the same way as the
    // language download.
    string url = CrudUtil.GENERAL (TopicModel.buildFetchApi());
    DateTime start_date = DateTime.UtcNow;
    string random =  "585850e1ac051";
    string dateString = start_date.ToString("MM'/'dd'/'yy HH:mm:ss") + " GMT";
    string base64Hash = CrudUtil.encryptedVal(new Uri(url), dateString, random);
    Dictionary<string, string> headers = new Dictionary<string, string>();
    headers.Add("Accept", "application/json");
    headers.Add("Date", dateString);
    headers.Add("Authorization", "HmacSHA512 Ixvenex:" + random + ":" + base64Hash);
    WWW www = new WWW(url, null, headers);
    yield return www;
    bool isSuccess = false;
    if (www.error==null) {
      if (www!=null) {
        if (ProcessDownloadedTopics(www.text)) {
          LCAnalytics.ApiEvent(evAction, "Success"); isSuccess = true;
        } else {
          LCAnalytics.ApiEvent(evAction, "Error Data");
        }
      } else {
        LCAnalytics.ApiEvent(evAction, "Error No WWW");        
      }
    } else {
      LCAnalytics.ApiEvent(evAction, "Error WWW");
      Debug.Log("WWW Error: "+ www.error);
    }
    UpdateLoadingStatus (false);
    if (!isSuccess) {
      apiRetries++; curRestState = GBRestState.TOPIC_API;
    } else {
      apiRetries = 0; curRestState = GBRestState.NONE;
    }
  }
  
  bool ProcessDownloadedTopics(string textData) {
    listDataTopics = JsonUtility.FromJson<TopicModel.Root> (textData);
    if (listDataTopics == null) {
      return false;
    }
    
    // Topic cells show the title field, where language and era cells show value.
    foreach (TopicModel.Branch item in listDataTopics.topics) {
      TopicModel.Branch rowObj = item;
      GameObject newItem = Instantiate(prefabTopic);
      RectTransform added_view = newItem.transform as RectTransform;
      Button btn = added_view.gameObject.GetComponent<Button>();
      btn.onClick.AddListener(() => { topicSelected(rowObj); });
      RectTransform imgview = added_view.GetChild(0) as RectTransform;
      Image img = imgview.GetComponent<Image>();
      StartCoroutine(LoadIcon(item.image, img));
      RectTransform titleview = added_view.GetChild(1) as RectTransform;
      Text titleTxt = titleview.GetComponent<Text>();
      titleTxt.text = item.title;
      added_view.transform.SetParent(this.scrollTopic, false);
    }
    ChangeState (GBState.SELECT_TOPIC);
    
    return true;
  }
  
  //------------------------------------------------- Topic Selection
  
  public void topicSelected(TopicModel.Branch rowObj) {
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_2);
    try {
      Dictionary<string,object> evParams = new Dictionary<string, object>();
      evParams.Add ("IID", rowObj.id.ToString());
      evParams.Add ("TITLE", rowObj.title);
      LCAnalytics.Event(evCat, LCAnalytics.acClick, "Topic", evParams);
    } catch {
      Debug.Log ("topicSelected Analytics Error");
    }
    // The pick is stored before QuizMain.Show so the quiz can read it.
    TopicModel.selData = rowObj;
    
    QuizMain.Show ();
  }
  
  //------------------------------------------------- Reselection
  
  public void reselectLanguage() {
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    LCAnalytics.Event (evCat, LCAnalytics.acClick, "Reselect Lang");
    // Going back only shows the list already built again; no request is made and the era picks
    // stay stored.
    if (curState == GBState.SELECT_ERA || curState == GBState.SELECT_TOPIC)
      ChangeState (GBState.SELECT_LANGUAGE);
  }
  public void reselectEra() {
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    LCAnalytics.Event (evCat, LCAnalytics.acClick, "Reselect Era");
    // Era reselection is offered only from the topic step and returns to the existing era list
    // with its ticks intact.
    if (curState == GBState.SELECT_TOPIC)
      ChangeState (GBState.SELECT_ERA);
  }
  
  //------------------------------------------------- UI Utils
  
  IEnumerator LoadIcon(string url, Image imageComponent) {
    // Null, empty or non-http addresses are skipped; an https address passes because it also
    // starts with http.
    if (url == null || url.Length <= 0 || !url.StartsWith ("http")) {
      LCAnalytics.ApiEvent(evCat, "Icon Error URL");
      yield break;
    }
    WWW imageURLWWW = new WWW(url);
    yield return imageURLWWW;
    // The 2x2 texture is a placeholder that LoadImage resizes to the decoded image.
    Texture2D texture = new Texture2D(2, 2);
    if (imageURLWWW.error == null && texture.LoadImage(imageURLWWW.bytes)) {
      LCAnalytics.ApiEvent(evCat, "Icon Success");
      // The sprite covers the whole texture, with its pivot at the bottom-left corner.
      imageComponent.sprite = Sprite.Create(texture, 
                                            new Rect(0, 0, texture.width,texture.height),
                                            Vector2.zero);
    } else {
      // A failed download or undecodable data frees the unused texture and leaves the image as it
      // was.
      Destroy(texture);
      LCAnalytics.ApiEvent(evCat, "Icon Error2");
    }
    imageURLWWW.Dispose();
    yield return null;
  }
}
