/// <summary>
/// Scrolling list whose rows are clones of the child "TableViewCell", shown inside the BoxCollider
/// of the child "TouchArea". ReloadData places the template and rebuilds a "Cells" parent that
/// carries a TouchMove for scrolling. It stacks rowCount clones downward with gap spacing, sets the
/// scroll limits and subscribes UpdateCellContent to scroll moves. UpdateCellContent asks target to
/// fill each row as it enters the screen and strips textures from rows that leave it. SetRowHeight
/// restacks the rows after a changed one. ReloadData has to run before cells,
/// MoveAndShowCellVisible or SetRowHeight are used.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public class TableView : UnityEngine.MonoBehaviour {
    // 行数（可编辑）
    public int rowCount = 0;
    //cell间距（可编辑）
    public int gap = 10;
    // 是否自动调整中心位置（可编辑）
    public bool autosetCellPosition = true;
    // 如果autosetCellPosition为false，则校正偏移值
    [UnityEngine.HideInInspector]
    public float yOffset = 0;

    /// <summary>
    /// Template row, located in Awake and cloned by ReloadData.
    /// </summary>
    UnityEngine.GameObject tableViewCell;
    /// <summary>
    /// Created anew by each ReloadData during play; it holds the row clones and their TouchMove.
    /// </summary>
    UnityEngine.Transform cellsParent;
    UnityEngine.BoxCollider touchArea;


    //方便编辑器序列化
    [UnityEngine.HideInInspector]
    public UnityEngine.GameObject target;
    [UnityEngine.HideInInspector]
    public string rowSetupMethod;
    [UnityEngine.HideInInspector]
    public string _targetName = string.Empty;


    /// <summary>
    /// Indexed by row and rebuilt by every ReloadData.
    /// </summary>
    TableViewCell[] _cellArray;


    void Awake() {
        touchArea = transform.FindChild("TouchArea").GetComponent<UnityEngine.BoxCollider>();
        tableViewCell = transform.FindChild("TableViewCell").gameObject;
        // During play the template is hidden so that only its clones show; in edit mode it stays
        // visible for layout.
        if (UnityEngine.Application.isPlaying) {
            tableViewCell.SetActive(false);
        }
    }

	public TableViewCell[] cells{
		get{
			return _cellArray;	
		}
	}

    //移动到某一row并显示
    public void MoveAndShowCellVisible(int row, bool animated = true, float yMoveOffset = 0) {
        UnityEngine.Vector3 tableViewCellPos = tableViewCell.transform.position;
        UnityEngine.Vector3 rowCellPos = cells[row].transform.position;
        // The template marks the top slot, so this vector is how far the chosen row sits from that
        // slot.
        UnityEngine.Vector3 moveVector = tableViewCellPos - rowCellPos;
        TouchMove touchMove = cellsParent.GetComponent<TouchMove>();
        // Adding that distance to the current content offset scrolls the row into the top slot.
        // yOffset is removed to account for a template that was not auto-placed, and yMoveOffset
        // adds a further shift.
        UnityEngine.Vector2 finalOffset = touchMove.contentOffset + new UnityEngine.Vector2(moveVector.x, moveVector.y - yOffset + yMoveOffset);
        touchMove.SetContentOffset(finalOffset, animated);
        if (animated) {
            // An animated scroll lasts about 0.3s, so the content is refreshed during it; rows
            // passing through view then get set up.
            StartCoroutine(UpdateContentForSec(0.3f));
        } else {
            UpdateCellContent(UnityEngine.Vector3.zero);
        }
    }

    System.Collections.IEnumerator UpdateContentForSec(float sec) {
        // In 0.02s steps this gives roughly fifteen refreshes.
        while (sec > 0) {
            UpdateCellContent(UnityEngine.Vector3.zero);
            yield return new UnityEngine.WaitForSeconds(0.02f);
            sec -= 0.02f;
        }
    }

    // 刷新table	
    public void ReloadData() {
        if (autosetCellPosition) {
            Button bu = tableViewCell.GetComponent<Button>();
            // Puts the template's top edge gap/2 below the top of the touch area. For example,
            // with the area centered at 0 and 400 tall, a gap of 10, and a cell 100 high anchored
            // at 0.5: 200 - 5 - 50 = 145.
            tableViewCell.transform.localPosition = new UnityEngine.Vector3(touchArea.transform.localPosition.x + touchArea.center.x, touchArea.transform.localPosition.y + touchArea.center.y + touchArea.size.y / 2 - gap / 2 - (bu.height) * (1 - bu.anchorPoint.y), tableViewCell.transform.localPosition.z);
        } else {
            Button bu = tableViewCell.GetComponent<Button>();
            // The template stays where it is; this records how far it sits from the auto-placed
            // spot, and the scroll limits and MoveAndShowCellVisible use that value.
            yOffset = touchArea.transform.localPosition.y + touchArea.center.y + touchArea.size.y / 2 - gap / 2 - (bu.height) * (1 - bu.anchorPoint.y) - tableViewCell.transform.localPosition.y;
        }
        if (UnityEngine.Application.isPlaying) {
            tableViewCell.SetActive(false);
            if (cellsParent != null) {
                // The old parent and all its rows are removed at once, before the new rows are
                // built.
                DestroyImmediate(cellsParent.gameObject);
            }

            cellsParent = new UnityEngine.GameObject().transform;
            cellsParent.gameObject.name = "Cells";
            cellsParent.parent = transform;
            TouchMove touchMove = cellsParent.gameObject.AddComponent<TouchMove>();
            touchMove.touchArea = touchArea.GetComponent<UnityEngine.BoxCollider>();
            // The two masks are built only once per TableView: each is 1440 high and as wide as
            // the touch area, and they sit just above and just below it.
            if (transform.FindChild("MaskTop") == null) {
                UnityEngine.GameObject maskObj = new UnityEngine.GameObject();
                maskObj.name = "MaskTop";
                Mask mask = maskObj.AddComponent<Mask>();
                mask.width = (int)touchArea.size.x;
                mask.height = 1440;
                mask.transform.parent = transform;
                mask.depth = tableViewCell.transform.localPosition.z - touchArea.transform.localPosition.z + 1;
                // Bottom edge meets the top of the area. For an area 400 tall centered at 0, the
                // center is (400 + 1440) / 2 = 920.
                mask.transform.localPosition = new UnityEngine.Vector3(touchArea.transform.localPosition.x + touchArea.center.x, touchArea.transform.localPosition.y + touchArea.center.y + (touchArea.size.y + mask.height) / 2, tableViewCell.transform.localPosition.z + 1);

                UnityEngine.BoxCollider boxCollider = maskObj.AddComponent<UnityEngine.BoxCollider>();
                boxCollider.center = new UnityEngine.Vector3(0, 0, -maskObj.GetComponent<Mask>().depth);

                UnityEngine.GameObject anotherMaskObj = new UnityEngine.GameObject();
                anotherMaskObj.name = "MaskBottom";
                Mask anotherMask = anotherMaskObj.AddComponent<Mask>();
                anotherMask.width = (int)touchArea.size.x;
                anotherMask.height = 1440;
                anotherMask.transform.parent = transform;
                anotherMask.depth = mask.depth;
                anotherMask.transform.localPosition = new UnityEngine.Vector3(touchArea.transform.localPosition.x + touchArea.center.x, touchArea.transform.localPosition.y + touchArea.center.y - (touchArea.size.y + anotherMask.height) / 2, tableViewCell.transform.localPosition.z + 1);

                boxCollider = anotherMaskObj.AddComponent<UnityEngine.BoxCollider>();
                boxCollider.center = new UnityEngine.Vector3(0, 0, -anotherMaskObj.GetComponent<Mask>().depth);
            }
        }
        // Row 0 is placed at the template's world position, and each later row goes further down.
        UnityEngine.Vector3 originPos = tableViewCell.transform.position;
        _cellArray = new TableViewCell[rowCount];
        float currentY = 0;
        for (int rowIndex = 0; rowIndex < rowCount; rowIndex++) {
            UnityEngine.GameObject tableViewCellClone = Instantiate(tableViewCell);
			_cellArray[rowIndex] = tableViewCellClone.GetComponent<TableViewCell>(); 		
            tableViewCellClone.transform.parent = cellsParent;
            tableViewCellClone.name = "row" + rowIndex;
            tableViewCellClone.GetComponent<TableViewCell>().CreateMaterial(true);
            tableViewCellClone.SetActive(true);
            tableViewCellClone.transform.position = originPos + new UnityEngine.Vector3(0, - currentY, 0);
            TableViewCell cell = tableViewCellClone.GetComponent<TableViewCell>();
            cell.tableView = this;
            cell.row = rowIndex;
            // Stride is the scaled height plus gap. With height 100, scale 1 and gap 10, rows land
            // at 0, -110 and -220, and currentY ends at 330.
            currentY += cell.height * cell.transform.localScale.y + gap;
            cell._animationHeight = cell.height;
        }
        // Scrollable overflow beyond the visible area: content of 330 in an area of 400 gives 0,
        // and content of 600 gives 200.
        float moveUpHeight = currentY - touchArea.size.y;
        if (moveUpHeight < 0) {
            moveUpHeight = 0;
        }
        TouchMove tm = cellsParent.GetComponent<TouchMove>();
        tm.moveUpHeight = moveUpHeight + yOffset;
        // A negative yOffset also allows scrolling down by that amount.
        if (yOffset < 0) {
            tm.moveDownHeight = -yOffset;
        }
        tm.touchMoveHandle += UpdateCellContent;
        // One call with a zero offset sets up the rows that are visible before any scroll happens.
        UpdateCellContent(UnityEngine.Vector3.zero);
    }

    void UpdateCellContent(UnityEngine.Vector3 offset) {
        foreach (var cell in _cellArray) {
            if (cell.isInScreen) {
                // With no target, nothing is marked set up, so the rows are tried again on later
                // updates.
                if (target != null) {
                    // This runs once per cell. Children that already have a texture are recorded
                    // as static so they keep it later, and every child gets CreateMaterial(true).
                    if (!cell._hasNewMaterial) {
						ImageView[] ivs = cell.GetComponentsInChildren<ImageView>();
						foreach(ImageView iv in ivs){
							if(iv.texture){
								cell.staticComponent.Add(iv);
							}
							iv.CreateMaterial(true);
						}
					
                        Button[] buttons = cell.GetComponentsInChildren<Button>();
                        foreach (Button button in buttons) {
							if(button.texture){
                                cell.staticComponent.Add(button);
							}
                            button.CreateMaterial(true);
                        }
                        cell._hasNewMaterial = true;
                    }

                    if (!cell._isSetuped) {
                        // The setup message goes out once per spell on screen, and the cell is
                        // passed so the target can fill it. When the row returns to the screen it
                        // is asked again.
                        target.SendMessage(rowSetupMethod, cell, UnityEngine.SendMessageOptions.DontRequireReceiver);
                        cell._isSetuped = true;
                    }
                }
            } else {
                // When a set-up row leaves the screen, non-static children lose their textures and
                // UnloadUnusedAssets can release the assets no longer referenced.
                if (cell._isSetuped) {
					ImageView[] ivs = cell.GetComponentsInChildren<ImageView>();
					foreach(ImageView iv in ivs){
						if(!cell.staticComponent.Contains(iv)){
							iv.texture = null;
						}
					}
					
                    Button[] buttons = cell.GetComponentsInChildren<Button>();
                    foreach (Button button in buttons) {
						if(!cell.staticComponent.Contains(button)){
                        	button.texture = null;
						}
                    }
                    cell._isSetuped = false;
                    UnityEngine.Resources.UnloadUnusedAssets();
                }
            }
        }
    }


    // 动态调整高度(会屏蔽滑动一段时间)
    public void SetRowHeight(int rowIndex, int height, bool animated = false) {
        float currentY = 0;
        // Rows are placed in cellsParent's space, where row 0 keeps the place ReloadData gave it.
        UnityEngine.Vector3 originPos = _cellArray.Length > 0 ? _cellArray[0].transform.localPosition : UnityEngine.Vector3.zero;
        int rowCounter = 0;
        while (true) {
            // Walks the children named row0, row1 and onward until a name is missing, so the loop
            // follows the existing children rather than rowCount.
            UnityEngine.Transform trans = cellsParent.FindChild("row" + rowCounter);
            if (trans != null) {
                TableViewCell cell = trans.GetComponent<TableViewCell>();
                // Only rows after the changed one move; earlier rows keep their place but still
                // add to currentY.
                if (rowCounter > rowIndex) {
                    if (animated) {
                        SWAnimator.MoveTo(cell.transform, originPos + new UnityEngine.Vector3(0, -currentY, 0), 0.3f, AnimatorEaseType.AnimationCurve);
                    } else {
                        cell.transform.localPosition = originPos + new UnityEngine.Vector3(0, -currentY, 0);
                    }
                    // Uses _animationHeight, the final height, so rows are placed for the end
                    // state even while heights are still animating.
                    currentY += cell._animationHeight + gap;
                } else if (rowCounter == rowIndex) {
                    if (animated) {
                        // HOTween animates the cell's height property to the new value over 0.3s,
                        // while _animationHeight below takes the final value at once.
                        Holoville.HOTween.HOTween.To(cell, 0.3f, "height", height);
                    } else {
                        cell.height = height;
                    }
                    cell._animationHeight = height;
                    currentY += cell._animationHeight + gap;
                } else {
                    currentY += cell._animationHeight + gap;
                }
                if (animated) {
                    // Each row is locked for 0.35s, slightly longer than the 0.3s moves.
                    cell.LockForSecond(0.35f);
                }
            } else {
                break;
            }
            rowCounter++;
        }
        // Scroll limits are recomputed exactly as in ReloadData, using the new total height.
        float moveUpHeight = currentY - touchArea.size.y;
        if (moveUpHeight < 0) {
            moveUpHeight = 0;
        }
        cellsParent.GetComponent<TouchMove>().moveUpHeight = moveUpHeight + yOffset;
        if (yOffset < 0) {
            cellsParent.GetComponent<TouchMove>().moveDownHeight = -yOffset;
        }
    }

    /// <summary>
    /// Returns null when no object has this name or the object has no TableView.
    /// </summary>
    public static TableView Find(string name) {
        UnityEngine.GameObject obj = UnityEngine.GameObject.Find(name);
        if (obj != null) {
            return obj.GetComponent<TableView>();
        }
        return null;
    }
}
