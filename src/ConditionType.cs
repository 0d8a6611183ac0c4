using UnityEngine;

/**
 * Condition이 Active되었을 때 Data를 돌려주는 방식을 정의
 */
public enum ConditionType{
	/**
	 * isActive==true일 때
	 */
	Active,
	
	/**
	 * Pay==true일 때
	 */
	Pay
}
