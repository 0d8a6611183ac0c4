using UnityEngine;
using Xunit;

public class Receiver : MonoBehaviour
{
	public Button pressedBy;
	void OnPress(Button sender) { pressedBy = sender; }
}

public class BuildTests : EngineTest
{
	[Fact]
	public void ButtonPressedThroughSWMainSendsPressEventToTarget()
	{
		MakeCamera();
		var receiver = new GameObject("receiver").AddComponent<Receiver>();
		var button = Button.Create("b", KaraokeSceneTexture());
		button.target = receiver.gameObject;
		button.pressEvent = "OnPress";
		EngineLoop.Step();

		Input.InjectTouch(TouchPhase.Began, ScreenPoint(button));
		EngineLoop.Step();

		Assert.Same(button, receiver.pressedBy);
	}

	static Texture2D KaraokeSceneTexture() { return new Texture2D(64, 64); }
}
