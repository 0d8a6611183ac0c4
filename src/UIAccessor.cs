/*
 * Inspector-assigned references to the panels, buttons, QR images and input that Main shows, hides
 * and fills.
 */
using UnityEngine;


public class UIAccessor : MonoBehaviour
{
	public TextView ActiveCodeInput;
	public Button QRButton;
	public View QRPanel;
	public View ActivePanel;
	public View PayPanel;
	public ImageView LoadingView;
	public ImageView AlipayQRCode;
	public ImageView WechatQRCode;
	public GameObject ButtonBlocker;
}
