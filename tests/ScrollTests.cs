// Scrolling: TouchMove under a ScrollView or TableView (touches through SWMain), PageControl,
// AutoLayout and MotionEffect, each built as a scene holds it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScrollTests : EngineTest
{
	/// <summary>
	/// The Probe that event messages are sent to. Tests read its got list, which holds entries such
	/// as "page2", "press item" and "row5".
	/// </summary>
	Probe target;
	/// <summary>
	/// The transform that Pos reads. For a ScrollView it is the "ScrollAbleObject". For a TableView
	/// it is the "Cells" child, which is looked up after ReloadData.
	/// </summary>
	Transform content;

	// Finger down at the first point and moved through the rest (world units), one frame each.
	static void Drag(params float[] xy)
	{
		// The arguments are x,y pairs, so their count must be even. For example, Drag(0, 0, -15,
		// 30, -30, 60) presses at (0,0) and then makes two moves, each one frame.
		Down(At(xy[0], xy[1]));
		for (int i = 2; i < xy.Length; i += 2) Move(At(xy[i], xy[i + 1]));
	}

	/// <summary>
	/// This is the local position, so moving the root (as SetRowHeightRestacksTheLaterRows does)
	/// leaves it unchanged.
	/// </summary>
	Vector3 Pos { get { return content.localPosition; } }

	// The 400x300 "TouchArea" box that ScrollView and TableView find in front of their content.
	static void AddTouchArea(GameObject root)
	{
		var area = new GameObject("TouchArea");
		area.transform.parent = root.transform;
		// At z -10 the box lies in front of content at z 0. Its 400x300 size is the viewport the
		// tests count with: pages 400 wide and a table scroll limit of content height minus 300.
		area.transform.localPosition = new Vector3(0, 0, -10);
		area.AddComponent<BoxCollider>().size = new Vector3(400, 300, 1);
	}

	// A ScrollView as a scene has it: a 400x300 "TouchArea" box in front of the "ScrollAbleObject"
	// with its TouchMove; Inspector fields set before the objects wake.
	ScrollView Scroll(ControlType type, Vector2 size, Action<ScrollView> inspector = null)
	{
		MakeCamera();
		target = new GameObject("target").AddComponent<Probe>();
		var root = new GameObject("Scroll");
		// The root stays inactive while components, children and inspector values are added.
		// Activating it at the end wakes the ScrollView and TouchMove with all of them in place,
		// which is why the inspector callback runs before SetActive(true).
		root.SetActive(false);
		var sv = root.AddComponent<ScrollView>();
		sv.target = target.gameObject;
		sv.pageChangeEvent = "OnPage";
		AddTouchArea(root);
		content = new GameObject("ScrollAbleObject").transform;
		content.parent = root.transform;
		content.gameObject.AddComponent<TouchMove>().controlType = type;
		if (inspector != null) inspector(sv);
		root.SetActive(true);
		// The size is set after activation, so it reaches an already woken ScrollView.
		sv.contentSize = size;
		// One frame runs before the test starts touching.
		EngineLoop.Step();
		return sv;
	}

	Button Item(string name, float y)
	{
		// A 64x64 button under the content at height y. Its press sends "OnPress" to the probe,
		// which records it as "press " plus the name.
		var b = Button.Create(name, new Texture2D(64, 64), content);
		b.transform.localPosition = new Vector3(0, y, 0);
		b.target = target.gameObject;
		b.pressEvent = "OnPress";
		return b;
	}

	[Theory]
	[InlineData(ControlType.MoveVertical, true, 0, 60)]
	[InlineData(ControlType.MoveHorizontal, true, -30, 0)]
	[InlineData(ControlType.MoveFree, true, -30, 60)]
	[InlineData(ControlType.MoveVertical, false, 0, 0)]
	public void DragMovesContentOnItsAxisAndReportsTheMove(ControlType type, bool enabled, float x, float y)
	{
		// The 500x500 content over the 400x300 area leaves room for the whole (-30, 60) move on
		// both axes. Each row keeps only the axes its control type allows, and disabled scrolling
		// keeps everything at 0.
		var sv = Scroll(type, new Vector2(500, 500));
		sv.scrollEnabled = enabled;
		var moved = Vector3.zero;
		// Each move reports its offset, so the last value seen equals the total.
		sv.touchMoveHandle += (s, offset) => moved = offset;
		Drag(0, 0, -15, 30, -30, 60);
		Assert.Equal(new Vector3(x, y, 0), Pos);
		Assert.Equal(new Vector2(x, y), sv.contentOffset);
		Assert.Equal(new Vector3(x, y, 0), moved);
		Assert.Same(sv, ScrollView.Find("Scroll"));
	}

	// Past a limit the content lags behind the finger, and after release it springs back to it.
	[Theory]
	[InlineData(ControlType.MoveVertical, 0, 1, 100)]
	[InlineData(ControlType.MoveVertical, 0, -1, 0)]
	[InlineData(ControlType.MoveHorizontal, -1, 0, -100)]
	[InlineData(ControlType.MoveHorizontal, 1, 0, 0)]
	public void PastALimitContentRubberBandsAndSpringsBack(ControlType type, int dx, int dy, float limit)
	{
		// The path runs 50 per frame for six frames, so the finger ends at 300 along (dx,dy). For
		// the first row (limit 100) the content must sit between 120 and 260, past the limit but
		// behind the finger.
		Scroll(type, new Vector2(100, 100));
		var path = new List<float>();
		for (int i = 0; i <= 6; i++) { path.Add(dx * 50 * i); path.Add(dy * 50 * i); }
		Drag(path.ToArray());
		float at = dx != 0 ? Pos.x : Pos.y, finger = 300 * (dx + dy);
		Assert.InRange((at - limit) / (finger - limit), 0.1f, 0.8f);
		Up();
		// Three seconds after release is enough to spring back to the limit, checked to one
		// decimal.
		EngineLoop.Run(3);
		Assert.Equal(limit, dx != 0 ? Pos.x : Pos.y, 1);
	}

	[Fact]
	public void ReleasedContentCoastsOnAndSlowsDown()
	{
		// Content 500 high over a 300-high area leaves room to coast upward.
		Scroll(ControlType.MoveVertical, new Vector2(0, 500));
		// The last move is 4 units. After release the content carries on 80 more, is still short
		// of 104 after one second, and is settled there by six.
		Drag(0, 0, 0, 20, 0, 24);
		Up();
		EngineLoop.Run(1);
		Assert.InRange(Pos.y, 60, 103);
		EngineLoop.Run(5);
		Assert.Equal(104, Pos.y, 1);
	}

	// A flick (last move over 5) turns one page; a slow drag settles on the nearest page.
	[Theory]
	[InlineData(new float[] { 0, 0, -30, 0, -60, 0 }, 0, 1)]
	[InlineData(new float[] { 0, 0, -248, 0, -250, 0 }, 0, 1)]
	[InlineData(new float[] { 0, 0, -300, 0, -280, 0 }, 0, 0)]
	[InlineData(new float[] { 0, 0, -300, 0, -301, 0 }, 2, 2)]
	public void PagingSnapsToAPageAndTellsTargetAndDots(float[] path, int start, int page)
	{
		var cur = new Texture2D(8, 8);
		PageControl pc = null;
		// Content 800 wide over 400 gives three pages at x 0, -400 and -800. Rows 1 and 3 end with
		// flicks (-30 and +20): the first turns forward from 0, the second turns back and stays at
		// page 0. Row 2 ends slowly at -250, nearer -400 than 0, so it settles on page 1. Row 4
		// starts on page 2 and overshoots slowly, so it stays there.
		var sv = Scroll(ControlType.MoveHorizontal, new Vector2(800, 0), s =>
		{
			s.pagingEnabled = true;
			s.pc = pc = new GameObject("Dots").AddComponent<PageControl>();
			pc.currentPageDotTexture = cur;
		});
		sv.currentPage = start;
		// The record is cleared so that only the drag's page messages are compared.
		target.got.Clear();
		Assert.Equal(3, sv.totalPageCount);
		Assert.Equal(new Vector2(800, 0), sv.contentSize);
		Drag(path);
		Up();
		EngineLoop.Run(0.5f);
		Assert.Equal(-400 * page, Pos.x, 3);
		Assert.Equal(page, sv.currentPage);
		Assert.Equal(3, pc.numberOfPages);
		Assert.Same(cur, DotTexture(pc, page));
		// The target hears "page" plus the number only when the page actually changed.
		Assert.Equal(page == start ? new string[0] : new[] { "page" + page }, target.got);
	}

	// Dots set on the TouchMove itself stay when the ScrollView has none to hand on; one page hides them.
	[Fact]
	public void DotsSetOnTheTouchMoveStayWithoutTheScrollViews()
	{
		PageControl pc = null;
		var sv = Scroll(ControlType.MoveHorizontal, new Vector2(800, 0), s =>
		{
			s.pagingEnabled = true;
			content.GetComponent<TouchMove>().pageControl = pc = new GameObject("Dots").AddComponent<PageControl>();
		});
		// 800 wide gives three dots on the TouchMove's own PageControl.
		Assert.Equal(3, pc.numberOfPages);
		Assert.True(pc.gameObject.activeSelf);
		// With zero size there is only one page, so the dots' GameObject is deactivated.
		sv.contentSize = Vector2.zero;
		Assert.False(pc.gameObject.activeSelf);
	}

	[Fact]
	public void CurrentPageMovesToItsPageAndTellsTarget()
	{
		var sv = Scroll(ControlType.MoveHorizontal, new Vector2(800, 0), s => s.pagingEnabled = true);
		// The animated move takes time. At 0.1 s the content is part way, and the message arrives
		// only once it ends, by 0.4 s.
		sv.SetCurrentPageAnimated(2);
		EngineLoop.Run(0.1f);
		Assert.InRange(Pos.x, -700, -50);
		Assert.Empty(target.got);
		EngineLoop.Run(0.3f);
		Assert.Equal(-800, Pos.x, 3);
		Assert.Equal(new[] { "page2" }, target.got);
		// Setting currentPage jumps at once and sends its message straight away. A page of 9 is
		// clamped to the last page, 2, and is still reported.
		sv.currentPage = 1;
		Assert.Equal(-400, Pos.x, 3);
		sv.currentPage = 9;
		Assert.Equal(-800, Pos.x, 3);
		Assert.Equal(new[] { "page2", "page1", "page2" }, target.got);
	}

	[Theory]
	[InlineData(-300, 200, -300, 200, false)]
	[InlineData(50, 900, 0, 500, false)]
	[InlineData(-900, -50, -500, 0, true)]
	public void ContentOffsetIsClampedToTheContent(float x, float y, float ex, float ey, bool animated)
	{
		// For this 500x500 content, the rows show x held to [-500, 0] and y to [0, 500]. In row 2,
		// (50, 900) becomes (0, 500). The animated row gets 0.4 s to arrive.
		var sv = Scroll(ControlType.MoveFree, new Vector2(500, 500));
		content.GetComponent<TouchMove>().SetContentOffset(new Vector2(x, y), animated);
		EngineLoop.Run(0.4f);
		Assert.Equal(new Vector2(ex, ey), sv.contentOffset);
		// Setting the ScrollView's offset moves the content immediately.
		sv.contentOffset = Vector2.zero;
		Assert.Equal(Vector3.zero, Pos);
	}

	// The bar runs along the area's edge as the content moves, shows while dragging and fades after.
	[Theory]
	[InlineData(ControlType.MoveVertical, "VerticalBar", 0, 1, 0, 150)]
	[InlineData(ControlType.MoveHorizontal, "HorizontalBar", 1, 0, -200, 0)]
	public void ScrollBarFollowsTheContentAndFades(ControlType type, string bar, int dx, int dy, float x0, float y0)
	{
		var sv = Scroll(type, new Vector2(500, 500), s =>
		{
			s.showScrollBar = true;
			s.scrollBarVerticalTexture = s.scrollBarHorizontalTexture = new Texture2D(8, 20);
		});
		// The bars are children of the ScrollView named by axis. Each starts hidden (opacity 0) at
		// the area's edge: 150 up (half of 300) for vertical, 200 left (half of 400) for
		// horizontal.
		var img = sv.transform.Find(bar).GetComponent<ImageView>();
		Assert.Equal(0, img.opacity);
		// Multiplying by (dx,dy) keeps only the coordinate along the scrolling axis.
		Assert.Equal(x0 * dx + y0 * dy, dx * img.transform.localPosition.x + dy * img.transform.localPosition.y, 3);
		Drag(0, 0, -250 * dx, 250 * dy);
		// After a 250 drag, the bar's coordinate along the axis is 0, the middle of the area.
		Assert.Equal(Vector2.zero, (Vector2)img.transform.localPosition * new Vector2(dx, dy));
		Assert.Equal(1, img.opacity);
		Up();
		// One second after release the bar has faded back to opacity 0.
		EngineLoop.Run(1);
		Assert.Equal(0, img.opacity);
	}

	[Fact]
	public void TapOnTheTouchAreaPassesThroughToTheItemUnderIt()
	{
		Scroll(ControlType.MoveVertical, new Vector2(0, 500));
		Item("item", 0);
		// One frame runs so the new button is in place before touching.
		EngineLoop.Step();
		// A tap on the TouchArea does not reach the button at once. The press arrives after a
		// delay, by 0.3 s.
		Touch(At(0, 0));
		Assert.Empty(target.got);
		EngineLoop.Run(0.3f);
		Assert.Equal(new[] { "press item" }, target.got);
		// A drag that starts over the same item scrolls instead, sends no press, and coasts past
		// 50 after release.
		Drag(0, 0, 0, 50);
		Up();
		EngineLoop.Run(0.3f);
		Assert.Equal(new[] { "press item" }, target.got);
		Assert.True(Pos.y > 50);
	}

	[Theory]
	[InlineData(ControlType.MoveVertical, "MaskTop MaskBottom")]
	[InlineData(ControlType.MoveHorizontal, "MaskLeft MaskRight")]
	[InlineData(ControlType.MoveFree, "MaskTop MaskBottom MaskLeft MaskRight")]
	public void MasksEdgeTheScrollingAxes(ControlType type, string masks)
	{
		var sv = Scroll(type, new Vector2(500, 500));
		// Mask children exist only for the edges of the axes that scroll, at these fixed
		// positions. The others are absent.
		var at = new Dictionary<string, Vector3> { { "MaskTop", new Vector3(0, 870) }, { "MaskBottom", new Vector3(0, -870) },
			{ "MaskLeft", new Vector3(-920, 0) }, { "MaskRight", new Vector3(920, 0) } };
		foreach (var m in at)
		{
			var t = sv.transform.Find(m.Key);
			if (masks.Contains(m.Key)) Assert.Equal(m.Value, t.localPosition);
			else Assert.Null(t);
		}
	}

	[Theory]
	[InlineData(true, new string[0])]
	[InlineData(false, new[] { "press outside" })]
	public void MasksBlockTouchesOutsideTheArea(bool block, string[] got)
	{
		Scroll(ControlType.MoveVertical, new Vector2(0, 500), s => s.blockTouchOutSide = block);
		// y 200 lies above the area's top edge at 150. When blocking is on, a tap there never
		// reaches the button.
		Item("outside", 200);
		EngineLoop.Step();
		Touch(At(0, 200));
		EngineLoop.Run(0.3f);
		Assert.Equal(got, target.got);
	}

	// A TableView as a scene has it: a "TouchArea" box and a top-anchored "TableViewCell" template
	// holding an empty "icon" and a "frame" with its own texture.
	TableView Table(float cellAnchorY = 1)
	{
		MakeCamera();
		// rowTexture is the texture the probe gives rows it sets up. Icon compares against it to
		// show whether a row was set up.
		target = new GameObject("target").AddComponent<Probe>();
		target.rowTexture = new Texture2D(4, 4);
		var root = new GameObject("Table");
		root.SetActive(false);
		var tv = root.AddComponent<TableView>();
		// There are 20 rows of 400x100 cells. ReloadData builds them under a "Cells" child and
		// calls "SetupRow" on the target for each row it shows.
		tv.rowCount = 20;
		tv.target = target.gameObject;
		tv.rowSetupMethod = "SetupRow";
		AddTouchArea(root);
		var cell = new GameObject("TableViewCell").AddComponent<TableViewCell>();
		cell.anchorPoint = new Vector2(0.5f, cellAnchorY);
		cell.width = 400;
		cell.height = 100;
		ImageView.Create("icon", null, cell.transform);
		ImageView.Create("frame", new Texture2D(2, 2), cell.transform);
		cell.transform.parent = root.transform;
		root.SetActive(true);
		// Rows are built after activation. content is read only afterwards, because "Cells" does
		// not exist before this call.
		tv.ReloadData();
		content = root.transform.Find("Cells");
		EngineLoop.Step();
		return tv;
	}

	/// <summary>
	/// The row's "icon" ImageView. The template's icon starts with no texture, so a texture here
	/// means the row was set up.
	/// </summary>
	static Texture Icon(TableView tv, int row) { return tv.cells[row].transform.Find("icon").GetComponent<ImageView>().texture; }

	[Fact]
	public void ReloadDataStacksRowsFromTheTopAndLimitsTheScroll()
	{
		var tv = Table();
		Assert.Equal(20, content.childCount);
		// The pitch is 110, a row of 100 plus a gap of 10. Row 0's top is at 145, the area's top
		// of 150 minus half the gap, so row i sits at 145 - 110i.
		for (int i = 0; i < 20; i++) Assert.Equal(145 - 110 * i, tv.cells[i].transform.position.y, 3);
		Drag(0, 0, 0, 100);
		Assert.Equal(100, Pos.y, 3);
		Up();
		var tm = content.GetComponent<TouchMove>();
		// Twenty rows of 110 give 2200. Subtracting the 300 area gives a largest offset of 1900,
		// to which 9999 is clamped.
		tm.contentOffset = new Vector2(0, 9999);
		Assert.Equal(2200 - 300, Pos.y, 3);
		Assert.Same(tv, TableView.Find("Table"));
	}

	// Row 0's top edge sits gap/2 under the touch area's top whatever the cell's anchor.
	[Fact]
	public void ReloadDataPlacesACentreAnchoredRowUnderTheTop()
	{
		var tv = Table(0.5f);
		// A centre anchor places the row's middle: 150 - 5 - 50 = 95.
		Assert.Equal(95, tv.cells[0].transform.position.y, 3);
	}

	// Rows are checked as the drag moves them (against where the previous move left them).
	[Fact]
	public void RowsEnteringTheScreenAreSetUpOnceAndRowsLeavingDropTheirTextures()
	{
		var tv = Table();
		// Loading sets up rows 0 to 4.
		Assert.Equal(new[] { "row0", "row1", "row2", "row3", "row4" }, target.got);
		Assert.Same(target.rowTexture, Icon(tv, 0));
		// The finger goes up 250, 250 and then 1. Rows 5 to 9 are set up along the way. Row 1
		// loses its icon texture while row 2 keeps it. The "frame" keeps its own texture.
		Drag(0, -140, 0, 110, 0, 360, 0, 361);
		Assert.Equal(new[] { "row5", "row6", "row7", "row8", "row9" }, target.got.GetRange(5, 5));
		Assert.Null(Icon(tv, 1));
		Assert.Same(target.rowTexture, Icon(tv, 2));
		Assert.NotNull(tv.cells[1].transform.Find("frame").GetComponent<ImageView>().texture);
		// Moving back down by 251 brings rows 0 and 1 in again, and they are set up again. No
		// other row is, so the total is 12.
		Drag(0, 111, 0, -139, 0, -140);
		Assert.Equal(new[] { "row0", "row1" }, target.got.GetRange(10, 2));
		Assert.Equal(12, target.got.Count);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MoveAndShowCellVisibleBringsTheRowToTheTop(bool animated)
	{
		var tv = Table();
		tv.MoveAndShowCellVisible(7, animated);
		EngineLoop.Run(0.6f);
		// Row 7's top ends where row 0's was at load, 145, after a scroll of 7 x 110 = 770.
		Assert.Equal(145, tv.cells[7].transform.position.y, 3);
		Assert.Contains("row7", target.got);
	}

	// The table may have moved since it was loaded (y): the rows go with it.
	[Theory]
	[InlineData(false, 0)]
	[InlineData(false, 60)]
	[InlineData(true, 60)]
	public void SetRowHeightRestacksTheLaterRows(bool animated, float y)
	{
		var tv = Table();
		// The rows are placed relative to the table's root, so moving it by y shifts them all.
		tv.transform.position = new Vector3(0, y, 0);
		tv.SetRowHeight(2, 200, animated);
		EngineLoop.Run(0.4f);
		Assert.Equal(200, tv.cells[2].height);
		// Row 2's top stays at 145 - 220 = -75. Row 3 follows 200 + 10 lower at -285, and row 19
		// sixteen pitches of 110 below that.
		Assert.Equal(y - 75, tv.cells[2].transform.position.y, 3);
		Assert.Equal(y - 285, tv.cells[3].transform.position.y, 3);
		Assert.Equal(y - 285 - 110 * 16, tv.cells[19].transform.position.y, 3);
		content.GetComponent<TouchMove>().contentOffset = new Vector2(0, 9999);
		// The content grows by 100 to 2300, so the largest offset becomes 2000.
		Assert.Equal(2300 - 300, Pos.y, 3);
	}

	/// <summary>
	/// Each dot is a child named "page" plus its index.
	/// </summary>
	static Texture DotTexture(PageControl pc, int i) { return pc.transform.Find("page" + i).GetComponent<ImageView>().texture; }

	[Fact]
	public void PageControlCentresItsDotsAndMarksTheCurrentPage()
	{
		MakeCamera();
		var pc = new GameObject("Dots").AddComponent<PageControl>();
		Texture2D dot = new Texture2D(4, 4), cur = new Texture2D(6, 6), passed = new Texture2D(5, 5);
		pc.pageDotTexture = dot;
		pc.currentPageDotTexture = cur;
		pc.passedPageDotTexture = passed;
		pc.showDotLabel = true;
		pc.numberOfPages = 4;
		pc.dotDistance = 30;
		pc.currentPage = 2;
		for (int i = 0; i < 4; i++)
			Assert.Equal(new Vector3(-45 + 30 * i, 0), pc.transform.Find("page" + i).localPosition);
		// Pages before the current one show the passed texture, the current one shows cur, and
		// later ones show dot.
		Assert.Equal(new Texture[] { passed, passed, cur, dot }, new[] { DotTexture(pc, 0), DotTexture(pc, 1), DotTexture(pc, 2), DotTexture(pc, 3) });
		// The current dot's width follows its 6-pixel texture.
		Assert.Equal(6, pc.transform.Find("page2").GetComponent<ImageView>().width);
		// The label shows the 1-based page number in bold: page 2 reads 3.
		Assert.Equal("<b>3</b>", pc.transform.Find("page2/DotLabel").GetComponent<Label>().text);
	}

	[Theory]
	[InlineData(4, 9, 3)]
	[InlineData(4, -1, 0)]
	[InlineData(2, 3, 1)]
	public void PageControlKeepsTheCurrentPageAmongItsDots(int pages, int page, int current)
	{
		MakeCamera();
		var pc = new GameObject("Dots").AddComponent<PageControl>();
		pc.currentPageDotTexture = new Texture2D(6, 6);
		pc.numberOfPages = 4;
		// With four pages, 9 is clamped to 3 and -1 to 0. Shrinking to two pages then brings 3
		// down to 1.
		pc.currentPage = page;
		pc.numberOfPages = pages;
		Assert.Equal(current, pc.currentPage);
		Assert.Equal(pages, pc.transform.childCount);
		Assert.Same(pc.currentPageDotTexture, DotTexture(pc, current));
		// Only currentPageDotTexture is set, so the other dots have no texture.
		Assert.Null(DotTexture(pc, current == 0 ? 1 : 0));
	}

	// The camera shows 768 units high; at 1920x1080 that is 682.67 units from centre to side.
	[Theory]
	[InlineData(QuadrantLayout.Quadrant1, 1, 1)]
	[InlineData(QuadrantLayout.Quadrant2, 1, -1)]
	[InlineData(QuadrantLayout.Quadrant3, -1, -1)]
	[InlineData(QuadrantLayout.Quadrant4, -1, 1)]
	public void AutoLayoutPinsTheObjectToItsCornerInsetByMargin(QuadrantLayout quadrant, int sx, int sy)
	{
		MakeCamera();
		var al = new GameObject("pinned").AddComponent<AutoLayout>();
		al.transform.position = new Vector3(5, 5, 7);
		al.quadrant = quadrant;
		al.margin = new Vector2(20, 10);
		EngineLoop.Step();
		var p = al.transform.position;
		// 1080/768 = 1.40625, so the half width is 960 / 1.40625 = 682.67. Each coordinate is the
		// half extent minus the margin, signed by the quadrant, and z keeps its 7.
		Assert.Equal(sx * (960 / 1.40625f - 20), p.x, 3);
		Assert.Equal(sy * (384 - 10), p.y, 3);
		Assert.Equal(7, p.z);
	}

	// A rate of 10 about y adds 0.5 a frame to the x tilt, which stops at 1 (x offset 10 at level 20).
	[Theory]
	[InlineData(false, 300, 1)]
	[InlineData(true, 300, -2)]
	public void GyroFloatsObjectsAndMovesBackgroundsTheOtherWay(bool depth, float z, float factor)
	{
		// Gyro input starts disabled so the test can show that MotionEffect turns it on.
		Input.gyro.enabled = false;
		Input.gyro.rotationRate = new Vector3(-4, 10, 0);
		var me = new GameObject("motion").AddComponent<MotionEffect>();
		GameObject a = new GameObject("a"), b = new GameObject("b"), bg = new GameObject("bg"), bg2 = new GameObject("bg2");
		a.transform.position = new Vector3(10, 20, z);
		bg2.transform.position = new Vector3(1, 1, 60);
		me.floatingObjects = new List<GameObject> { a };
		me.backgroundObject = bg;
		me.backgroundObject2 = bg2;
		me.calculateZDepth = depth;
		EngineLoop.Step();
		Assert.True(Input.gyro.enabled);
		// After one frame a floating object moves (5, 2), times 1 flat. With depth on at z 300 it
		// moves times -2, the other way.
		Assert.Equal(new Vector3(10, 20, z) + factor * new Vector3(5, 2, 0), a.transform.position);
		// The first background moves twice the object's offset, the other way, (-10, -4). The
		// second background moves half of that from its own start: (1, 1) becomes (-4, -1).
		Assert.Equal(new Vector3(-10, -4, 0), bg.transform.position);
		Assert.Equal(new Vector3(-4, -1, 60), bg2.transform.position);
		b.transform.position = new Vector3(0, 0, z);
		me.AddGameObject(b);
		EngineLoop.Run(3 / 60f);
		// Three frames later x has stopped at 10 and y has grown to 8. A late-added object takes
		// the current offset from its own start.
		Assert.Equal(new Vector3(0, 0, z) + factor * new Vector3(10, 8, 0), b.transform.position);
		Assert.Equal(new Vector3(-20, -16, 0), bg.transform.position);
		// Removing with true puts the object back at its starting position.
		me.RemoveGameObject(a, true);
		EngineLoop.Step();
		Assert.Equal(new Vector3(10, 20, z), a.transform.position);
		// Input.gyro is shared, so the rate is reset for other tests.
		Input.gyro.rotationRate = Vector3.zero;
	}

	// An unset list entry or first background is passed over; each object keeps its own start.
	[Fact]
	public void GyroPassesOverUnsetObjects()
	{
		Input.gyro.rotationRate = new Vector3(-4, 10, 0);
		var me = new GameObject("motion").AddComponent<MotionEffect>();
		GameObject a = new GameObject("a"), b = new GameObject("b"), bg2 = new GameObject("bg2");
		a.transform.position = new Vector3(10, 20, 0);
		b.transform.position = new Vector3(-30, 0, 0);
		// The null entry and the unset first background are passed over while the others still
		// move.
		me.floatingObjects = new List<GameObject> { null, a, b };
		me.backgroundObject2 = bg2;
		EngineLoop.Step();
		// Each object takes the same (5, 2) from its own start. b goes from (-30, 0) to (-25, 2),
		// and bg2 from the origin to (-5, -2).
		Assert.Equal(new Vector3(15, 22, 0), a.transform.position);
		Assert.Equal(new Vector3(-25, 2, 0), b.transform.position);
		Assert.Equal(new Vector3(-5, -2, 0), bg2.transform.position);
		me.RemoveGameObject(b, true);
		// The restore happens immediately, without a frame.
		Assert.Equal(new Vector3(-30, 0, 0), b.transform.position);
		Input.gyro.rotationRate = Vector3.zero;
	}
}
