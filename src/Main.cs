/*
 * Runs the main screen as a state machine over States, turning remote keys, touch slides and
 * button clicks into state changes and messenger messages for the song carousel. Methods named
 * after each state with _Enter and _Exit show and hide the QR, activation and pay panels, the
 * loading view and the button blocker. Payment is a round trip of messages: a pay failure requests
 * QR codes, each arriving code enters PayPanelEnabled and starts a poll, and a paid message
 * returns to Main.
 */
using Foundation;
using UnityEngine;
using UniRx;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class Main : StateBehaviour
{
	/// <summary>
	/// Raw key code that LateUpdate treats as confirm, alongside joystick button 0 and P.
	/// </summary>
	KeyCode DPAD_CENTER = (KeyCode)10;

	public enum States
	{
		Main,
		PlayVideo,
		QRPanelEnabled,
		ActivePanelEnabled,
		PayPanelEnabled
	}

	GameObject root;
	UIAccessor uiAccessor;
	/// <summary>
	/// Set by a first Escape on Main and cleared by ResetReadyToExit two seconds later; only a
	/// second Escape inside that window quits.
	/// </summary>
	bool readyToExit = false;
	SongItemsManager songItemsManager;

	void Awake()
	{
		Initialize <States>();

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			UnityToast.MakeToast("网络不可用！");
			Application.Quit();
		}
		var config = Resources.Load("ProjectConfig") as ProjectConfig;
		MiStatInterfaceBridge.InitializeMiStat(config.channel);
		root = GameObject.Find("root");
		uiAccessor = root.GetComponent<UIAccessor>();
		// Focusing the code input raises the panel's first child to y 700 over 0.3 s; a wrong code
		// lowers it again.
		uiAccessor.ActiveCodeInput.beginToEditDelegate += (sender) =>
		                                                  {
		                                                  	uiAccessor.ActivePanel.transform.GetChild(0).DOLocalMoveY(700.0f, 0.3f);
		                                                  };
		uiAccessor.ActiveCodeInput.finishEditDelegate += (sender) =>
		                                                 {
		                                                 	// On a match, compared lower-cased, it saves
		                                                 	// activation, tells the carousel to clear every
		                                                 	// NeedToActive mark, re-highlights the current song
		                                                 	// and returns to Main, and leaving
		                                                 	// ActivePanelEnabled hides this panel; an error
		                                                 	// toast appears only if something was typed.
		                                                 	if (sender.text.ToLower() == "activation-code-placeholder")
		                                                 	{
		                                                 		AppPrefs.SetBool("IsActive", true);
		                                                 		UnityToast.MakeToast("激活成功，快来看看新的儿歌吧！");

		                                                 		var changeMarkMsg = new ChangeSongItemMarkMessage();
		                                                 		changeMarkMsg.MarkType = SongItemMarkType.NeedToActive;
		                                                 		changeMarkMsg.Effective = false;
		                                                 		Foundation.Messenging.Messenger.Publish(changeMarkMsg);
		                                                 		Foundation.Messenging.Messenger.Publish(new SelectCurrentMessage());

		                                                 		ChangeState(States.Main);
		                                                 	}
		                                                 	else
		                                                 	{
		                                                 		uiAccessor.ActivePanel.transform.GetChild(0).DOLocalMoveY(0.0f, 0.3f);
		                                                 		if (!string.IsNullOrEmpty(uiAccessor.ActiveCodeInput.text))
		                                                 		{
		                                                 			UnityToast.MakeToast("激活码错误！");
		                                                 		}
		                                                 	}
		                                                 };
		Handheld.PlayFullScreenMovie("karaoke_loading.mp4"
				,Color.black
				,FullScreenMovieControlMode.Hidden);
		StatisticManager.LaunchStatistic();
	}

	void Start()
	{
		Foundation.Messenging.Messenger.Subscribe(this);
		ChangeState(States.Main);
	}

	void LateUpdate()
	{
		// On Main, confirm opens the QR panel when the QR button holds the highlight (set by the
		// Up handler), otherwise it asks the carousel to play the current song; on the activation
		// panel it starts text entry; other states ignore it.
		if (Input.GetKeyDown(DPAD_CENTER) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.P))
		{
			switch ((States)GetState())
			{
			case States.Main:
				if (uiAccessor.QRButton.highlighted)
				{
					ChangeState(States.QRPanelEnabled);
				}
				else
				{
					Foundation.Messenging.Messenger.Publish(new DpadPressedMessage());
				}
				break;
			case States.ActivePanelEnabled:
				uiAccessor.ActiveCodeInput.StartEditing();
				break;
			}
		}
		// Left, Right and Down are ignored during playback; otherwise they return to Main, closing
		// any open panel, drop the QR highlight and then move or restore the carousel selection.
		if (Input.GetKeyDown(KeyCode.LeftArrow) && ((States)GetState()) != States.PlayVideo)
		{
			ChangeState(States.Main);
			if (uiAccessor.QRButton.highlighted)
			{
				uiAccessor.QRButton.highlighted = false;
			}
			Foundation.Messenging.Messenger.Publish(new SelectLeftMessage());
		}
		if (Input.GetKeyDown(KeyCode.UpArrow) && ((States)GetState()) == States.Main)
		{
			Foundation.Messenging.Messenger.Publish(new SelectUpMessage());
		}
		if (Input.GetKeyDown(KeyCode.RightArrow) && ((States)GetState()) != States.PlayVideo)
		{
			ChangeState(States.Main);
			if (uiAccessor.QRButton.highlighted)
			{
				uiAccessor.QRButton.highlighted = false;
			}
			Foundation.Messenging.Messenger.Publish(new SelectRightMessage());
		}
		if (Input.GetKeyDown(KeyCode.DownArrow) && ((States)GetState()) != States.PlayVideo)
		{
			ChangeState(States.Main);
			if (uiAccessor.QRButton.highlighted)
			{
				uiAccessor.QRButton.highlighted = false;
			}
			Foundation.Messenging.Messenger.Publish(new SelectCurrentMessage());
		}
		// Escape quits only on a second press within two seconds on Main; in any other state it
		// stops playback if needed, returns to Main and re-highlights the current song.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (((States)GetState()) == States.Main)
			{
				if (readyToExit)
				{
					Application.Quit();
				}
				else
				{
					readyToExit = true;
					UnityToast.MakeToast("再按一次,退出程序!");
					Invoke("ResetReadyToExit", 2f);
				}
			}
			else if (((States)GetState()) == States.PlayVideo)
			{
				UnityVideo.Stop();
				ChangeState(States.Main);
				Foundation.Messenging.Messenger.Publish(new SelectCurrentMessage());
			}
			else
			{
				ChangeState(States.Main);
				Foundation.Messenging.Messenger.Publish(new SelectCurrentMessage());
			}
		}
	}

	/// <summary>
	/// Pausing stops any playing video and falls back to Main; resuming re-highlights the current
	/// song. Both paths bracket statistics page tracking.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (GetState() != null)
			{
				if ((States)GetState() == States.PlayVideo)
				{
					UnityVideo.Stop();
				}
				ChangeState(States.Main);
			}

			//Stop MiStat Monitor Activities
			MiStatInterfaceBridge.RecordPageEnd();
		}
		else
		{
			Foundation.Messenging.Messenger.Publish(new SelectCurrentMessage());
			//Start MiStat Monitor Activities
			MiStatInterfaceBridge.RecordPageStart("MainActivity");
		}
	}

	void ResetReadyToExit()
	{
		readyToExit = false;
	}

	void ShowQRPanel()
	{
		ChangeState(States.QRPanelEnabled);
		uiAccessor.QRPanel.gameObject.SetActive(true);
		var panel = uiAccessor.QRPanel.transform.GetChild(0);
		panel.localScale = Vector3.one * 0.2f;
		panel.DOScale(Vector3.one, 0.1f);
	}

	void HideQRPanel()
	{
		uiAccessor.QRPanel.gameObject.SetActive(false);
	}

	void ShowActivePanel()
	{
		ChangeState(States.ActivePanelEnabled);
		uiAccessor.ActivePanel.gameObject.SetActive(true);
		var panel = uiAccessor.ActivePanel.transform.GetChild(0);
		panel.localScale = Vector3.one * 0.2f;
		panel.DOScale(Vector3.one, 0.1f);
	}

	/// <summary>
	/// Clearing the text means each reopening starts empty.
	/// </summary>
	void HideActivePanel()
	{
		uiAccessor.ActivePanel.gameObject.SetActive(false);
		uiAccessor.ActiveCodeInput.text = string.Empty;
	}

	/// <summary>
	/// After the frame ends, moves the highlight from the carousel to the QR button, so the next
	/// confirm opens the QR panel.
	/// </summary>
	[Foundation.Messenging.Subscribe]
	System.Collections.IEnumerator Up(SelectUpMessage msg)
	{
		yield return new WaitForEndOfFrame();
		uiAccessor.QRButton.highlighted = true;
		Foundation.Messenging.Messenger.Publish(new DeselectCurrentMessage());
	}

	/// <summary>
	/// An activation failure opens the activation panel; a pay failure shows the loading view and
	/// asks the carousel for payment QR codes.
	/// </summary>
	[Foundation.Messenging.Subscribe]
	void ConditionFailedHandler(ConditionFailedMessage msg)
	{
		switch (msg.ConditionType)
		{
		case ConditionType.Active:
			ChangeState(States.ActivePanelEnabled);
			break;
		case ConditionType.Pay:
			uiAccessor.LoadingView.gameObject.SetActive(true);
			Foundation.Messenging.Messenger.Publish(new GenerateQRCodeMessage());
			break;
		}
	}

	/// <summary>
	/// Each code type fills its own image, hides that image's first child and starts its own poll;
	/// when both arrive, two polls run until the state leaves PayPanelEnabled.
	/// </summary>
	[Foundation.Messenging.Subscribe]
	void QRCodeGeneratedHandler(QRCodeGeneratedMessage msg)
	{
		ChangeState(States.PayPanelEnabled, StateTransition.Overwrite);
		switch (msg.QRCodeType)
		{
		case QRCodeType.Alipay:
			uiAccessor.AlipayQRCode.texture = msg.QRCode;
			uiAccessor.AlipayQRCode.transform.GetChild(0).gameObject.SetActive(false);
			StartCoroutine(_CheckPayResult(msg.SongId));
			break;
		case QRCodeType.Wechat:
			uiAccessor.WechatQRCode.texture = msg.QRCode;
			uiAccessor.WechatQRCode.transform.GetChild(0).gameObject.SetActive(false);
			StartCoroutine(_CheckPayResult(msg.SongId));
			break;
		}
	}

	/// <summary>
	/// Leaving PayPanelEnabled here hides the pay panel and ends every running poll.
	/// </summary>
	[Foundation.Messenging.Subscribe]
	void PaidHandler(PaidMessage msg)
	{
		UnityToast.MakeToast("购买成功！");
		ChangeState(States.Main);
	}

	[Foundation.Messenging.Subscribe]
	void StartPlayHandler(PlayOnlineVideoMessage msg)
	{
		ChangeState(States.PlayVideo);
	}

	/// <summary>
	/// Tests the state before each check, so leaving PayPanelEnabled stops the loop within 1.5 s of
	/// the last check.
	/// </summary>
	System.Collections.IEnumerator _CheckPayResult(string songId)
	{
		while (((States)GetState()) == States.PayPanelEnabled)
		{
			var msg = new CheckPayResultMessage();
			msg.SongId = songId;
			Foundation.Messenging.Messenger.Publish(msg);
			yield return new WaitForSeconds(1.5f);
		}
	}

	/// <summary>
	/// Called by name from the native player through the callback registered in
	/// SongItemsManager.PlayOnlineVideo on the Main Camera object, so the name and host object must
	/// stay as registered.
	/// </summary>
	public void VideoCompleted()
	{
		ChangeState(States.Main);
	}

	/// <summary>
	/// Keeps the loading view up one second after the player reports ready.
	/// </summary>
	public System.Collections.IEnumerator VideoPrepared()
	{
		yield return new WaitForSeconds(1.0f);
		uiAccessor.LoadingView.gameObject.SetActive(false);
	}


	void Main_Enter()
	{
		uiAccessor.ButtonBlocker.SetActive(false);
	}

	/// <summary>
	/// The blocker stays on during playback and is turned off again by Main_Enter.
	/// </summary>
	void PlayVideo_Enter()
	{
		uiAccessor.LoadingView.gameObject.SetActive(true);
		uiAccessor.ButtonBlocker.SetActive(true);
	}

	void PlayVideo_Exit()
	{
		uiAccessor.LoadingView.gameObject.SetActive(false);
	}

	void QRPanelEnabled_Enter()
	{
		ShowQRPanel();
	}

	/// <summary>
	/// Always clears the QR highlight; hides the panel only if it is still shown.
	/// </summary>
	void QRPanelEnabled_Exit()
	{
		uiAccessor.QRButton.highlighted = false;
		if (uiAccessor.QRPanel.gameObject.activeSelf)
		{
			HideQRPanel();
		}
	}

	void ActivePanelEnabled_Enter()
	{
		ShowActivePanel();
	}

	void ActivePanelEnabled_Exit()
	{
		if (uiAccessor.ActivePanel.gameObject.activeSelf)
		{
			HideActivePanel();
		}
	}

	/// <summary>
	/// Replaces the loading view that ConditionFailedHandler showed for the QR request.
	/// </summary>
	void PayPanelEnabled_Enter()
	{
		uiAccessor.LoadingView.gameObject.SetActive(false);
		uiAccessor.PayPanel.gameObject.SetActive(true);
	}

	void PayPanelEnabled_Exit()
	{
		uiAccessor.PayPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Maps button names to actions: 0 opens the QR panel, and 1 closes either panel back to Main.
	/// </summary>
	static Dictionary<string, int> itemNames
	{
		get
		{
			return new Dictionary<string, int>(3)
			{
				{"qrButton", 0},
				{"qrBgButton", 1},
				{"activeBgButton", 1}
			};
		}
	}

	public void OnItemClick(Button sender)
	{
		// Any unlisted button counts as a song item and asks to play the current song.
		if (itemNames.ContainsKey(sender.name))
		{
			switch (itemNames[sender.name])
			{
			case 0:
				ChangeState(States.QRPanelEnabled);
				break;
			case 1:
				ChangeState(States.Main);
				Foundation.Messenging.Messenger.Publish(new SelectCurrentMessage());
				break;
			}
		}
		else
		{
			Foundation.Messenging.Messenger.Publish(new DpadPressedMessage());
		}
	}

	/// <summary>
	/// Slides are mirrored against the arrow keys: a left slide selects the next song and a right
	/// slide the previous one.
	/// </summary>
	public void OnSlide(SlideDirection slideDirection)
	{
		switch (slideDirection)
		{
		case SlideDirection.Left:
			if (((States)GetState()) != States.PlayVideo)
			{
				ChangeState(States.Main);
				if (uiAccessor.QRButton.highlighted)
				{
					uiAccessor.QRButton.highlighted = false;
				}
				Foundation.Messenging.Messenger.Publish(new SelectRightMessage());
			}
			break;
		case SlideDirection.Right:
			if (((States)GetState()) != States.PlayVideo)
			{
				ChangeState(States.Main);
				if (uiAccessor.QRButton.highlighted)
				{
					uiAccessor.QRButton.highlighted = false;
				}
				Foundation.Messenging.Messenger.Publish(new SelectLeftMessage());
			}
			break;
		}
	}
}
