/*
 * Which mark a song item carries: locked until activation, or unpaid.
 */
using UnityEngine;

public enum SongItemMarkType{
	NeedToActive,
	NeedToPay
}
