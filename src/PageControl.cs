/*
 * Shows a row of page dots as child ImageView objects named page0, page1 and so on, centered on
 * this object. UpdateDots rebuilds every child from numberOfPages and dotDistance, then reapplies
 * currentPage, which finds the dots by those names and gives each one the current, passed or plain
 * texture. Changing the page count or the gap always rebuilds the dots.
 */
using System.Collections;
using UnityEngine;

public class PageControl : MonoBehaviour
{
	#region Values
	[HideInInspector]
	public int _numberOfPages;
	
	[HideInInspector]
	public int _currentPage;
	
	[HideInInspector]
	public Texture2D pageDotTexture;
	
	[HideInInspector]
	public Texture2D currentPageDotTexture;
	
	[HideInInspector]
	public Texture2D passedPageDotTexture;
	
	[HideInInspector]
	public int _gap = 30;
	
	[HideInInspector]
	public float dotScale = 1;
	
	[HideInInspector]
	public bool showDotLabel = false;
	private Label dotLabel;
	
	[HideInInspector]
	public float labelSize = 4;
	#endregion
	#region Properties
	public int numberOfPages {
		get {
			return _numberOfPages;
		} set {
			if(value < 0) {
				value = 0;
			}
			
			_numberOfPages = value;
			
			UpdateDots();
			
			// Pulls the current page back to the last page when the count shrinks below it.
			if(_numberOfPages <= currentPage) {
				currentPage = _numberOfPages - 1;
			}
		}
	}
	
	public int dotDistance {
		get { return _gap; } 
		set {
			_gap = value;
			UpdateDots();
		}
	}
	
	public int currentPage {
		get {
			return _currentPage;
		} set {
			// Clamps to 0 through count - 1; with no pages the setter returns before storing
			// anything.
			if(value > numberOfPages-1) {
				value = numberOfPages - 1;
			} if(value < 0) {
				value = 0;
			}
			
			if(numberOfPages == 0) {
				return;
			}
			
			for(int i = 0; i < numberOfPages; i++) {
				
				Transform trans = transform.Find("page" + i);
				ImageView iv = trans.GetComponent<ImageView>();
				
				if(value == i) {
					
					iv.texture = currentPageDotTexture;
					
					if(showDotLabel) {
						// Unity's == treats a destroyed label as null, so the label is recreated
						// after UpdateDots destroys the dot it was attached to.
						if(dotLabel == null) {
							dotLabel = Label.Create("DotLabel", i + string.Empty);
						}
						
						dotLabel.transform.parent = iv.transform;
						dotLabel.transform.localPosition = new Vector3(0, 0, -2);
						dotLabel.characterSize = labelSize;
						// The label shows the page number counted from 1.
						dotLabel.text = "<b>" + (i+1) + "</b>";
					} else {
						DestroyImmediate(dotLabel);
					}
					
				} else {
					iv.texture = pageDotTexture;
					
					// Pages before the current one use the passed texture only when one is
					// assigned.
					if(i < value && passedPageDotTexture) {
						iv.texture = passedPageDotTexture;
					}
				}
				
				iv.SizeToFit(dotScale);
				
			}
			
			_currentPage = value;
		}
	}
	#endregion
	#region Init
	public void UpdateDots() {
		
		// Children are collected first because destroying them while iterating the transform would
		// change the list being walked.
		System.Collections.ArrayList child = new System.Collections.ArrayList(); 
		
		foreach(Transform trans in transform) {
			child.Add(trans);
		}
		
		foreach(Transform trans in child) {
			DestroyImmediate(trans.gameObject);
		}
		
		for(int i = 0; i < _numberOfPages; i++) {
			
			GameObject obj = new GameObject();
			
			ImageView iv = obj.AddComponent<ImageView>();
			iv.CreateMaterial(true);
			
			obj.name = "page" + i;
			
			obj.transform.parent = transform;
			
			// Centers the row: with 3 pages and a gap of 30, maxLength is 30, so the dots sit at x
			// = -30, 0 and 30.
			float maxLength = (_numberOfPages-1) * dotDistance/2f;
			
			obj.transform.localPosition = new Vector3((i*dotDistance) - maxLength, 0);
			obj.layer = gameObject.layer;
			
			iv.transform.localScale = iv.transform.localScale * dotScale;
		}
		
		// Reapplying the page gives the new dots their textures and the label.
		currentPage = currentPage;
	}
	#endregion
}
