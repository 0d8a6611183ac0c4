/*
 * Messages Main and SongItemsManager publish to each other through Foundation's Messenger; each
 * subscriber method takes one of these as its only parameter.
 */
using UnityEngine;

public class DpadPressedMessage {
}

public class SelectLeftMessage {
}

public class SelectRightMessage {
}

public class SelectUpMessage {
}

public class SelectCurrentMessage {
}

public class DeselectCurrentMessage {
}

public class ConditionFailedMessage {
	public ConditionType ConditionType;
}

public class GenerateQRCodeMessage {
}

public class QRCodeGeneratedMessage {
	public QRCodeType QRCodeType;
	public Texture2D QRCode;
	public string SongId;
}

public class CheckPayResultMessage {
	public string SongId;
}

public class PaidMessage {
	public string SongId;
}

public class PlayOnlineVideoMessage {
}

public class ChangeSongItemMarkMessage {
	public SongItemMarkType MarkType;
	public string SongId;
	public bool Effective;
}
