/*
 * Builds a horizontal carousel of song items from the SongsConfig resource and answers messenger
 * messages with selection moves, play attempts and purchase steps. Items sit unitWidth apart, and
 * the selected index moves this object to x equal to minus index times unitWidth. Play attempts
 * check two song id lists from AppConfig: songs gated by activation wait for a saved activation,
 * and pay songs are confirmed with the server before streaming. QR requests, pay checks and mark
 * changes arrive from Main as messages, and results go back the same way.
 */
using UnityEngine;
using Foundation.Messenging;
using DG.Tweening;
using UniRx;
using System;
using System.Collections.Generic;
using System.Linq;

public class SongItemsManager : MonoBehaviour
{
	/// <summary>
	/// Item spacing; CurrentIndex 3, for example, moves the container to x -3024.
	/// </summary>
	public const int unitWidth = 1008;
	public const int unitWidthHalf = 504;
	public const float selectedScale = 1.0f;
	public const float unselectedScale = 0.7f;
	public GameObject songItemTemplate;

	JsonData appConfig;
	JsonData songInfos;
	GameObject container;

	IList<SongItemAccessor> songItems;

	/// <summary>
	/// Built in Awake from the AppConfig id lists; true means the song needs activation or payment.
	/// </summary>
	Func<string, bool> _activeCondition;
	public Func<string, bool> ActiveCondition
	{
		get
		{
			return _activeCondition;
		}
	}

	Func<string, bool> _payCondition;
	public Func<string, bool> PayCondition
	{
		get
		{
			return _payCondition;
		}
	}

	int _currentIndex = 0;
	string onlinePathBase = "http://karaoke.belvator.example/songvideo";
	#region Public Properties
	
	[HideInInspector]
	public int CurrentIndex
	{
		get
		{
			return _currentIndex;
		}
		set
		{
			// Out-of-range values are ignored, so the clamps below leave value unchanged and only
			// bound the neighbour indices. Killing all tweens fires the OnKill of any unfinished
			// neighbour shrink, which snaps that item to 0.7. Moving from 2 to 3 shrinks items 2
			// and 4 and grows 3; at index 0 the clamped previous index equals the current one, so
			// no shrink is started for it.
			if (value < 0 || value >= songItems.Count)
			{
				return;
			}

			songItems[_currentIndex].Item.highlighted = false;
			_currentIndex = Mathf.Clamp(value, 0, songItems.Count - 1);
			var prevIndex = Mathf.Clamp(value - 1, 0, songItems.Count - 1);
			var nextIndex = Mathf.Clamp(value + 1, 0, songItems.Count - 1);
			DOTween.KillAll(false);
			if (_currentIndex != prevIndex)
			{
				songItems[prevIndex].Item.transform.DOScale(new Vector3(unselectedScale, unselectedScale, 1.0f), 0.15f).OnKill(() => songItems[prevIndex].Item.transform.localScale = new Vector3(unselectedScale, unselectedScale, 1.0f));
			}
			if (_currentIndex != nextIndex)
			{
				songItems[nextIndex].Item.transform.DOScale(new Vector3(unselectedScale, unselectedScale, 1.0f), 0.15f).OnKill(() => songItems[nextIndex].Item.transform.localScale = new Vector3(unselectedScale, unselectedScale, 1.0f));
			}
			songItems[_currentIndex].Item.highlighted = true;
			songItems[_currentIndex].Item.transform.DOScale(new Vector3(selectedScale, selectedScale, 1.0f), 0.2f);
			container.transform.DOMoveX(_currentIndex * -unitWidth, 0.2f);

		}
	}

	private bool _isActive = false;
	public bool IsActive
	{
		get
		{
			// Reads the IsActive pref that Main saves on a correct activation code.
			return _isActive ? true : AppPrefs.GetBool("IsActive", false);
		}
	}
	#endregion

	#region Unity Messages
	/// <summary>
	/// The predicates are built here because creating items in Start already calls PayCondition.
	/// </summary>
	void Awake()
	{
		Foundation.Messenging.Messenger.Subscribe(this);
		songInfos = JSON.JsonDecodeFromResource("Configs/SongsConfig");
		appConfig = JSON.JsonDecodeFromResource("Configs/AppConfig");

		songsNeedToPay = appConfig["SongsNeedToPay"].ToStringArray();
		songsNeedToActive = appConfig["SongsNeedToActive"].ToStringArray();

		_payCondition = (songId) => songsNeedToPay.Contains(songId);
		_activeCondition = (songId) => songsNeedToActive.Contains(songId);

		var form = new WWWForm();
		form.AddField("Action", "GetAllPurchaseSongInfo");
		form.AddField("DeviceUUID", ProjectInfo.DeviceUUID);
	}

	void Start()
	{
		// The container is this object, so scrolling moves every item's parent.
		container = this.gameObject;
		InitializeSongItems();
	}
#endregion

#region Private Methods

	/// <summary>
	/// Creates one item per song entry at local x of i times unitWidth, with its cover from
	/// SongImages/&lt;id&gt;; only the first starts highlighted at full scale, and pay songs start
	/// with the unpaid mark.
	/// </summary>
	void InitializeSongItems()
	{
		songItems = new List<SongItemAccessor>();
		for (int i = 0; i < songInfos.Count; i++)
		{
			var go = GameObject.Instantiate(songItemTemplate);
			go.transform.parent = this.transform;
			go.transform.localPosition = new Vector3(i * unitWidth, 0.0f, 0.0f);

			var item = go.GetComponent<SongItemAccessor>();
			item.CoverImage.CreateMaterial();
			item.CoverImage.texture = Resources.Load<Texture2D>(string.Format("SongImages/{0}", songInfos[i]["id"]));

			if (i == 0)
			{
				item.Item.highlighted = true;
				item.Item.transform.localScale = new Vector3(selectedScale, selectedScale, 1.0f);
			}
			else
			{
				item.Item.transform.localScale = new Vector3(unselectedScale, unselectedScale, 1.0f);
			}
			if (PayCondition(songInfos[i]["id"].ToString()))
			{
				item.Mark.CreateMaterial();
				item.Mark.texture = unpaidMark;
			}
			songItems.Add(item);
		}

		// This message reaches this object's own handler, which marks every item gated by
		// activation as locked.
		if (!IsActive)
		{
			var changeMarkMsg = new ChangeSongItemMarkMessage();
			changeMarkMsg.MarkType = SongItemMarkType.NeedToActive;
			changeMarkMsg.Effective = true;
			Messenger.Publish(changeMarkMsg);
		}
	}

	public Texture2D inactiveMark;
	public Texture2D unpaidMark;


	string[] songsNeedToPay;
	string[] songsNeedToActive;

	/// <summary>
	/// Activation is checked first. A pay song not saved as bought in AppPrefs is then checked with
	/// the server: ErrorCode 0 plays it, and any other code raises the Pay failure that Main turns
	/// into QR codes. Free or bought songs play after a reachability check.
	/// </summary>
	void CheckAndPlay(int index)
	{
		var songId = songInfos[index]["id"].ToString();
		if (!IsActive && ActiveCondition(songId))
		{
			var failedMsg = new ConditionFailedMessage();
			failedMsg.ConditionType = ConditionType.Active;
			Messenger.Publish(failedMsg);
		}
		else if (PayCondition(songId) && !AppPrefs.GetBool(songId, false))
		{
			var form = new WWWForm();
			form.AddField("Action", "GetSinglePurchaseSongInfo");
			form.AddField("DeviceUUID", ProjectInfo.DeviceUUID);
			form.AddField("SongId", songId);
			var request = ObservableWWW.Post("http://api2.belvator.example/karaoke/action.php", form);
			request.Subscribe(xml =>
			                  {
			                  	var json = JSON.JsonDecode(xml);
			                  	if (json["ErrorCode"].ToInt() != 0)
			                  	{
			                  		var failedMsg = new ConditionFailedMessage();
			                  		failedMsg.ConditionType = ConditionType.Pay;
			                  		Messenger.Publish(failedMsg);
			                  	}
			                  	else
			                  	{
			                  		PlayOnlineVideo(index);
			                  	}
			                  }, ex =>
			                  {
			                  	UnityToast.MakeToast("网络不可用！");
			                  });

		}
		else
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				UnityToast.MakeToast("网络不可用！");
				return;
			}
			PlayOnlineVideo(index);
		}
	}

	void PlayOnlineVideo(int index)
	{
		// Publishing first puts Main in PlayVideo, which shows the loading view, before the stream
		// of <onlinePathBase>/<id>.mp4 starts full screen.
		Messenger.Publish(new PlayOnlineVideoMessage());
		// init video screen
		UnityVideo.InitVideo(string.Format("{0}/{1}.mp4", onlinePathBase, songInfos[index]["id"]),
				0.0f * Screen.width, 0.0f * Screen.height, Screen.width, Screen.height);
		// set callback object and functions
		UnityVideo.SetCallbackGameObject("Main Camera", "VideoCompleted", "VideoPrepared");
		// play video
		UnityVideo.Play();
		MiStatInterfaceBridge.RecordCountEvent("Play_Count", songInfos[index]["name"].ToString());
	}

	/// <summary>
	/// Sends two independent requests, one per QR type, at price 0.99; each success turns the
	/// Result text into a QR texture and publishes it, so Main gets zero, one or two codes. A
	/// non-zero ErrorCode is dropped.
	/// </summary>
	public void GenerateQRCode(int index)
	{
		var subject = "星光童年儿歌购买";
		var totalAmount = "0.99";

		var form2 = new WWWForm();
		form2.AddField("Action", "GetAlipayQrcode");
		form2.AddField("DeviceUUID", ProjectInfo.DeviceUUID);
		form2.AddField("Subject", subject);
		form2.AddField("SongId", songInfos[index]["id"].ToString());
		form2.AddField("TotalAmount", totalAmount);
		var qr1 = ObservableWWW.Post("http://api2.belvator.example/karaoke/action.php", form2);
		qr1.Subscribe(xml =>
		              {
		              	var json = JSON.JsonDecode(xml);
		              	if (json["ErrorCode"].ToInt() == 0)
		              	{
		              		var qrCode = QRCodeHelper.GenerateQRCode(json["Result"].ToString());
		              		var codeGenerated = new QRCodeGeneratedMessage();
		              		codeGenerated.QRCodeType = QRCodeType.Alipay;
		              		codeGenerated.QRCode = qrCode;
		              		codeGenerated.SongId = songInfos[index]["id"].ToString();
		              		Messenger.Publish(codeGenerated);
		              	}
		              }, ex =>
		              {
		              	UnityToast.MakeToast("网络不可用！");
		              });

		var form3 = new WWWForm();
		form3.AddField("Action", "GetWechatQrcode");
		form3.AddField("DeviceUUID", ProjectInfo.DeviceUUID);
		form3.AddField("Subject", subject);
		form3.AddField("SongId", songInfos[index]["id"].ToString());
		form3.AddField("TotalAmount", totalAmount);
		var qr2 = ObservableWWW.Post("http://api2.belvator.example/karaoke/action.php", form3);
		qr2.Subscribe(xml =>
		              {
		              	var json = JSON.JsonDecode(xml);
		              	if (json["ErrorCode"].ToInt() == 0)
		              	{
		              		var qrCode = QRCodeHelper.GenerateQRCode(json["Result"].ToString());
		              		var codeGenerated = new QRCodeGeneratedMessage();
		              		codeGenerated.QRCodeType = QRCodeType.Wechat;
		              		codeGenerated.QRCode = qrCode;
		              		codeGenerated.SongId = songInfos[index]["id"].ToString();
		              		Messenger.Publish(codeGenerated);
		              	}
		              }, ex =>
		              {
		              	UnityToast.MakeToast("网络不可用！");
		              });
	}

#endregion

	/// <summary>
	/// A confirm from Main or an item click tries to play the selected song.
	/// </summary>
	[Foundation.Messenging.Subscribe]
	void Play(DpadPressedMessage msg)
	{
		CheckAndPlay(CurrentIndex);
	}

	[Subscribe]
	System.Collections.IEnumerator SelectPrev(SelectLeftMessage msg)
	{
		// Checked here as well as in the setter, so the first item stays selected.
		if (CurrentIndex >= 1)
		{
			CurrentIndex -= 1;
		}
		yield return new WaitForEndOfFrame();
	}
	
	[Subscribe]
	System.Collections.IEnumerator SelectNext(SelectRightMessage msg)
	{
		if (CurrentIndex < songItems.Count - 1)
		{
			CurrentIndex += 1;
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Restores the current item's highlight after the frame ends, undoing an Up deselection or a
	/// closed panel.
	/// </summary>
	[Subscribe]
	System.Collections.IEnumerator SelectCurrent(SelectCurrentMessage msg)
	{
		yield return new WaitForEndOfFrame();
		songItems[_currentIndex].Item.highlighted = true;
	}

	[Subscribe]
	System.Collections.IEnumerator DeselectCurrent(DeselectCurrentMessage msg)
	{
		yield return new WaitForEndOfFrame();
		songItems[_currentIndex].Item.highlighted = false;
	}

	/// <summary>
	/// Requests codes for the currently selected song.
	/// </summary>
	[Subscribe]
	void GenerateQRCodeHandler(GenerateQRCodeMessage msg)
	{
		GenerateQRCode(CurrentIndex);
	}

	/// <summary>
	/// One poll from Main. On ErrorCode 0 it clears the song's unpaid mark, tells Main the song is
	/// paid, saves the purchase under the song id so later plays skip the server, and counts the
	/// purchase under the song's name; other codes leave the poll to repeat.
	/// </summary>
	[Subscribe]
	void CheckPayResultHandler(CheckPayResultMessage msg)
	{
		var form = new WWWForm();
		form.AddField("Action", "GetSinglePurchaseSongInfo");
		form.AddField("DeviceUUID", ProjectInfo.DeviceUUID);
		form.AddField("SongId", msg.SongId);
		var request = ObservableWWW.Post("http://api2.belvator.example/karaoke/action.php", form);
		request.Subscribe(xml =>
		                  {
		                  	var json = JSON.JsonDecode(xml);
		                  	if (json["ErrorCode"].ToInt() == 0)
		                  	{
		                  		var changeMarkMsg = new ChangeSongItemMarkMessage();
		                  		changeMarkMsg.MarkType = SongItemMarkType.NeedToPay;
		                  		changeMarkMsg.SongId = msg.SongId;
		                  		changeMarkMsg.Effective = false;
		                  		Messenger.Publish(changeMarkMsg);

		                  		var paidMsg = new PaidMessage();
		                  		paidMsg.SongId = msg.SongId;
		                  		Messenger.Publish(paidMsg);

		                  		AppPrefs.SetBool(msg.SongId, true);
		                  		for (int i = 0; i < songInfos.Count; i++)
		                  		{
		                  			if (songInfos[i]["id"].ToString() == msg.SongId)
		                  			{
		                  				MiStatInterfaceBridge.RecordCountEvent("Purchase_Count", songInfos[i][
		                  					"name"].ToString());
		                  				break;
		                  			}
		                  		}
		                  	}
		                  }, ex =>
		                  {
		                  	UnityToast.MakeToast("网络不可用！");
		                  });
	}

	[Subscribe]
	void ChangeSongItemMarkHandler(ChangeSongItemMarkMessage msg)
	{
		// NeedToActive updates every item gated by activation, and NeedToPay only the first item
		// with the given id; Effective true sets the mark texture, false removes it.
		switch (msg.MarkType)
		{
		case SongItemMarkType.NeedToActive:
			for (int i = 0; i < songInfos.Count; i++)
			{
				if (ActiveCondition(songInfos[i]["id"].ToString()))
				{
					songItems[i].Mark.CreateMaterial();
					songItems[i].Mark.texture = msg.Effective ? inactiveMark : null;
				}
			}
			break;
		case SongItemMarkType.NeedToPay:
			for (int i = 0; i < songInfos.Count; i++)
			{
				if (songInfos[i]["id"].ToString() == msg.SongId)
				{
					songItems[i].Mark.CreateMaterial();
					songItems[i].Mark.texture = msg.Effective ? unpaidMark : null;
					break;
				}
			}
			break;
		}
	}

}
