/*
 * Drives a media library screen. On start it builds a local record folder, shows photo and video
 * counts, and for one device type shows or hides the memory card entries based on card state. The
 * show methods fill a sliding list panel with local file paths, or with card files that are listed
 * over FTP on a worker thread and handed back to the main thread. Start must run before the list
 * methods, since they read mediaPath and previewPath.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public class HDMediaBrowserController : MonoBehaviour
{
	public GameObject itemPrefab;
	public ListView listView;
	public enum MediaType{
		None,
		Photo,
		Video,
	}
	/// <summary>
	/// Start overwrites this with the product name followed by Record, so the inspector value is
	/// not what GetMediaPath uses.
	/// </summary>
	public string saveFolder = "Record";
	/// <summary>
	/// The show methods set this: Photo or Video for local lists, None for card lists.
	/// </summary>
	public MediaType mediaType = MediaType.Photo;

	public GameObject imagePreviewPrefab;

	public GameObject listContainer;

	public Text imageNumberText;
	public Text videoNumberText;

	public GameObject TFCardImageWrapper;
	public GameObject TFCardVideoWrapper;

	public RectTransform contentRect;

	public GameObject toastPrefab;

	public GameObject hudPrefab;

	public GameObject hudWithActionPrefab;

	/// <summary>
	/// Root folder for local lists and card image downloads; previewPath is its preview subfolder,
	/// which receives card video thumbnails.
	/// </summary>
	public string mediaPath;
	public string previewPath;

	public enum BrowserMode
	{
		Phone = 0,
		SDCard = 1
	}
	public BrowserMode browserMode;


	void Start(){
		Umeng.GA.StartLevel("媒体库");
		saveFolder = Application.productName+"Record";
		if(!App.isVALLATRODevice){	
			TFCardImageWrapper.SetActive(false);
			TFCardVideoWrapper.SetActive(false);
		}else{
			
			if(!JLRemoteDevice.GetInstance().sdCardState.Equals(JLCommon.ARGS_SDCARD_ONLINE)){
				TFCardImageWrapper.SetActive(false);
				TFCardVideoWrapper.SetActive(false);
			}
			
			// Registered only for this device type. OnDestroy removes it under the same condition,
			// so a listener is never added twice across visits.
			JLRemoteDevice.GetInstance().onReceive.AddListener (JieLiOnReceive);
		}
		if (App.hardware == HardwardType.JieLi) {
			mediaPath = JLRemoteDevice.GetInstance ().GetMediaPath ();
		} else if (App.hardware == HardwardType.Realtek) {
			mediaPath = RealtekRemoteDevice.GetInstance ().GetMediaPath ();
		}
		// The value assigned just above is replaced here, so the counts and lists read the folder
		// that GetMediaPath builds.
		mediaPath = GetMediaPath ();
		previewPath = mediaPath + "/preview";
		imageNumberText.text = ""+GetImagePaths ().Count;
		videoNumberText.text = ""+GetVideoPaths().Count;
	}

	/// <summary>
	/// Builds storage/productName/saveFolder and its preview subfolder, creating any missing level,
	/// and returns the saveFolder level. Preview is created here so card thumbnail downloads have a
	/// target.
	/// </summary>
	public string GetMediaPath(){
		string savePath =  GetComponent<NativeHelper> ().GetStorageDirectory();
		string folderPath = Path.Combine(savePath,Application.productName);
		if(!Directory.Exists(folderPath)){
			Directory.CreateDirectory (folderPath);
		}
		string recordPath = Path.Combine (folderPath, saveFolder);
		if(!Directory.Exists(recordPath)){
			Directory.CreateDirectory (recordPath);
		}
		string previewPath = Path.Combine(recordPath,"preview");
		if(!Directory.Exists(previewPath)){
			Directory.CreateDirectory (previewPath);
		}
		return recordPath;

	}

	void OnDestroy(){
		if (App.isVALLATRODevice) {
			JLRemoteDevice.GetInstance().onReceive.RemoveListener (JieLiOnReceive);
		}
	}


	/// <summary>
	/// Only card state messages matter here: args[0] equal to the online value shows both card
	/// entries, and any other value hides them.
	/// </summary>
	void JieLiOnReceive(JLMessage msg){
		if(msg.name.Equals(JLCommon.CMD_SDCARD_STATE)){
			//断链以后，回到这个界面，但是并不会重新走Start();
			if(msg.args[0].Equals(JLCommon.ARGS_SDCARD_ONLINE)){
				TFCardImageWrapper.SetActive(true);
				TFCardVideoWrapper.SetActive(true);
			}else{
				TFCardImageWrapper.SetActive(false);
				TFCardVideoWrapper.SetActive(false);
			}
		}
	}

	void Update(){
	}

	/// <summary>
	/// Slides the panel in by lerping both horizontal offsets to 0 over duration seconds.
	/// Mathf.Lerp clamps t at 1, so the loop ends once used reaches duration. For example, a start
	/// offset of 1280 with duration 0.2 is at 640 after 0.1 s.
	/// </summary>
	IEnumerator ShowListContainer (float duration)
	{
		RectTransform rect = listContainer.GetComponent<RectTransform>();
		Vector2 offsetMin = rect.offsetMin;
		Vector2 offsetMax = rect.offsetMax;
		float minX = offsetMin.x;
		float maxX = offsetMax.x;

		float used = 0f;
		while (offsetMin.x > 0f) {

			used += Time.deltaTime;
			offsetMin.x = Mathf.Lerp (minX, 0f, used / duration);
			offsetMax.x = Mathf.Lerp (maxX, 0f, used / duration);
			Debug.Log ("minx "+offsetMin.x);
			rect.offsetMax = offsetMax;
			rect.offsetMin = offsetMin;
			yield return null;
		}


	}
	/// <summary>
	/// Leaves edit mode and clears the list before sliding the panel out to an x offset of 1280,
	/// the reverse of ShowListContainer.
	/// </summary>
	IEnumerator HideListContainer(float duration){
		if (listContainer.GetComponent<HDListContainerController> ().editedMode) {
			listContainer.GetComponent<HDListContainerController> ().ToggleActionButton ();
		}
		listContainer.GetComponent<HDListContainerController> ().listView.Clear ();
		RectTransform rect = listContainer.GetComponent<RectTransform>();
		Vector2 offsetMin = rect.offsetMin;
		Vector2 offsetMax = rect.offsetMax;
		float minX = offsetMin.x;
		float maxX = offsetMax.x;
		float used = 0f;
		while (offsetMin.x < 1280) {

			used += Time.deltaTime;
			offsetMin.x = Mathf.Lerp (minX, 1280, used / duration);
			offsetMax.x = Mathf.Lerp (maxX, 1280, used / duration);
			Debug.Log ("minx "+offsetMin.x);
			rect.offsetMax = offsetMax;
			rect.offsetMin = offsetMin;
			yield return null;
		}

	}

	/// <summary>
	/// Matches by suffix on the lowercased full path, so .JPG and .jpg both count; a folder with no
	/// matches gives an empty list.
	/// </summary>
	public List<string> GetImagePaths(){
		string path = mediaPath;
		string[] files = Directory.GetFiles (path);
		List<string> paths = new List<string> ();
		for (int i = 0; i < files.Length; i++) {
			if (files [i].ToLower().EndsWith ("jpg")) {
				paths.Add (files [i]);
			}
		}
		return paths;
	}

	/// <summary>
	/// Each .avi or .mp4 match is also passed to ScanMediaFile, so every count refresh in Start and
	/// OnDeleteFile rescans the videos.
	/// </summary>
	public List<string> GetVideoPaths(){
		string path = mediaPath;
		string[] files = Directory.GetFiles (path);
		List<string> paths = new List<string> ();
		for (int i = 0; i < files.Length; i++) {
			if (files [i].ToLower().EndsWith ("avi")||files[i].ToLower().EndsWith("mp4")) {
				paths.Add (files [i]);
				GetComponent<NativeHelper>().ScanMediaFile (files[i]);
			}
		}
		return paths;
	}
		
	public void ShowImageList(){
		browserMode = BrowserMode.Phone;
		mediaType = MediaType.Photo;

		// The animation starts first, and SetPaths runs in the same frame, before the panel has
		// moved.
		StartCoroutine (ShowListContainer (0.2f));
		listContainer.GetComponent<HDListContainerController> ().SetPaths (GetImagePaths ());
	}
	public void HideImageList(){
		StartCoroutine (HideListContainer (0.2f));
	}
	public void ShowVideoList(){
		browserMode = BrowserMode.Phone;
		mediaType = MediaType.Video;

		StartCoroutine (ShowListContainer (0.2f));
		listContainer.GetComponent<HDListContainerController> ().SetPaths (GetVideoPaths ());
	}

	/// <summary>
	/// Recounts both folders after the list deletes a file, because nothing else refreshes the
	/// labels.
	/// </summary>
	public void OnDeleteFile(){
		imageNumberText.text = ""+GetImagePaths ().Count;
		videoNumberText.text = ""+GetVideoPaths().Count;
	}
		
	public void ShowTFCardImageList(){
		
		browserMode = BrowserMode.SDCard;
		mediaType = MediaType.None;
			
		if (App.hardware == HardwardType.JieLi) {
			Debug.Log("Show TF Card Image List");
			if(!JLCommon.ARGS_SDCARD_ONLINE.Equals(JLRemoteDevice.GetInstance().sdCardState)){
				ShowToast(I18n.Instance.s("SDNotOnline"));
				return;
			}
			GameObject HUDObj = GameObject.Instantiate (hudPrefab);
			HUDObj.GetComponent<HUD> ().message = I18n.Instance.s ("FetchingSDCardFiles");
			HUDObj.GetComponent<HUD> ().Show ();
			// The FTP listing and downloads run off the main thread; all HUD and list changes are
			// posted back through RunInMainThread because they touch Unity objects.
			Looper.RunInNewThread (() => {
				
				//网络获取文件列表
				CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS,App.JL_FTP_USER,App.JL_FTP_PASS);
				FtpFile[] files = ftp.list("DCIMA/");
				List<string> localFiles = new List<string> ();
				foreach (FtpFile file in files) {
					if (file.name.ToLower().EndsWith ("jpg")) {

						//开始检查和下载文件
						string localFile = LocalPathFor (this.mediaPath, file.name);
						// Only files not already present locally are downloaded, so reopening the
						// list reuses earlier downloads. Names that LocalPathFor rejects are not
						// downloaded but are still listed.
						if (localFile != null && !File.Exists (localFile)) {
							ftp.download (file, localFile);
						}

						//添加到图片列表
						localFiles.Add (file.path);
					}
				}

				Looper.RunInMainThread (() => {
					HUDObj.GetComponent<HUD> ().Hide ();
				
					StartCoroutine (ShowListContainer (0.2f));
					listContainer.GetComponent<HDListContainerController> ().SetPaths (localFiles);
					// The raw FTP entries are also handed to the list, and export is hidden
					// because these paths are remote.
					listContainer.GetComponent<HDListContainerController> ().ftpFiles = files; 
					listContainer.GetComponent<HDListContainerController> ().exportButton.gameObject.SetActive(false);
				});

			});
		}

	}

	public void ShowTFCardVideoList(){
		
		
		browserMode = BrowserMode.SDCard;
		mediaType = MediaType.None;

		
		if (App.hardware == HardwardType.JieLi) {
			if(!JLCommon.ARGS_SDCARD_ONLINE.Equals(JLRemoteDevice.GetInstance().sdCardState)){
				ShowToast(I18n.Instance.s("SDNotOnline"));
				return;
			}
			GameObject HUDObj = GameObject.Instantiate (hudPrefab);
			HUDObj.GetComponent<HUD> ().message = I18n.Instance.s ("FetchingSDCardFiles");
			HUDObj.GetComponent<HUD> ().Show ();		
			Looper.RunInNewThread (() => {
				
				//网络获取文件列表
				CustomFtp ftp = new CustomFtp(App.JL_FTP_ADDRESS,App.JL_FTP_USER,App.JL_FTP_PASS);
				FtpFile[] files = ftp.list("DCIMA/");
				List<string> localFiles = new List<string> ();
				foreach (FtpFile file in files) {
					if (file.name.ToLower().EndsWith ("avi")) {
					
						// Thumbnails go to previewPath with .jpg appended; for example, MOV1.AVI
						// becomes previewPath/MOV1.AVI.jpg. The video itself is not downloaded.
						string localFile = LocalPathFor (this.previewPath, file.name);
						if (localFile != null) {
							ftp.tryToDownloadThumbnail (file, localFile+".jpg");
						}
					
						//添加到图片列表
						localFiles.Add (file.path);
					}
				
					
				}
				Looper.RunInMainThread (() => {
					
					HUDObj.GetComponent<HUD> ().Hide ();
					
					StartCoroutine (ShowListContainer (0.2f));
					listContainer.GetComponent<HDListContainerController> ().SetPaths (localFiles);
					listContainer.GetComponent<HDListContainerController> ().ftpFiles = files;
					listContainer.GetComponent<HDListContainerController> ().exportButton.gameObject.SetActive(false);
				});
				
				
				
				
			});
		}

	}







	//Toast
	public void ShowToast(string text){
		GameObject obj = Instantiate (toastPrefab);
		Toast toast = obj.GetComponent<Toast> ();
		obj.GetComponentInChildren<Text> ().text = text;
		toast.Show (1f);
	}

	/// <summary>
	/// Unlike the card lists, this sets no message on the HUD, and the caller must hide it.
	/// </summary>
	public HUD ShowHUD(){
		GameObject hudObj = GameObject.Instantiate (hudPrefab);
		hudObj.GetComponent<HUD> ().Show ();
		return hudObj.GetComponent<HUD>();
	}

	/// <summary>
	/// Returns folder/name only for a bare file name. For example, IMG1.JPG gives folder/IMG1.JPG,
	/// while a/b.jpg, a\b.jpg, an empty name, . or .. give null, so a remote name cannot point
	/// outside folder.
	/// </summary>
	private static string LocalPathFor(string folder, string name){
		if (string.IsNullOrEmpty (name) || name.IndexOf ('/') >= 0 || name.IndexOf ('\\') >= 0) {
			return null;
		}
		string fileName = Path.GetFileName (name);
		if (string.IsNullOrEmpty (fileName) || fileName != name || fileName == "." || fileName == "..") {
			return null;
		}
		return folder + "/" + fileName;
	}
}
