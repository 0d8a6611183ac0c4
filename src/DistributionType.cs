/*
 * Values are implicit: APPSTORE is zero, UNLOCK one and SELLCHECK two.
 */
using System;
using UnityEngine;

/**
 * Distribution의 Type.
 */
public enum DistributionType{
	APPSTORE, /** AppStore에서 프로덕트 구입시. */
	UNLOCK,   /** Google Play에서 프로덕트 구입 후 unlock시. 구입 취소가 이루어지기 전까지 이 값이 return된다. */
	SELLCHECK /** Google Play에서 프로덕트 구입 후 SellCheck을 한 경우 */
}
