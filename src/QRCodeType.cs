/*
 * Payment service a generated QR code belongs to.
 */
using UnityEngine;

public enum QRCodeType{
	Alipay,
	Wechat
}
