/*
 * Lets the player resize the on-screen driving controls. Two emulated buttons each have a left and
 * a right arrow zone that lower or raise a size step stored in GlobalInit.Setting. Every release
 * re-derives the pixel sizes of the gas, brake and reverse textures and the steering wheel from
 * those steps. Start calls loadInterface to set the labels, sizes and the wheel's corner offset,
 * then hides everything; SetActivity(true) recomputes and shows it. OnGUI draws the wheel texture
 * rotated by its angle while draw is set.
 */
using UnityEngine;

public class SetupControlSizes : MonoBehaviour
{
	[System.Serializable]
	public class EmulatedUiButton
	{
		public GUITexture Graphic;
		public GUIText Message;
		
		public void Visible(bool state)
		{
			// Unity's object-to-bool conversion skips destroyed or unassigned components.
			if (Graphic) Graphic.enabled = state;
			if (Message) Message.enabled = state;
		}
		
		public void TextMsgReplace(string msg)
		{
			if (Message) Message.text = msg;
		}
	}
	
	[System.Serializable]
	public class EmulatedSteerWheel
	{
		[HideInInspector]public bool held,draw;
		[HideInInspector]public float size, angle, tempAngle;
		[HideInInspector]public Vector2 cornerOffset = Vector2.zero, deltaPivot = Vector2.zero, texCenter;
		[HideInInspector]public Rect placement;
		public Texture2D texture;
	}
	
	public EmulatedUiButton ButtonScaleButtons, ButtonScaleWheel;
	public GUITexture Gas, Brake, Reverse;
	public EmulatedSteerWheel Wheel;
	
	/// <summary>
	/// Gates Update's click handling and always follows the last SetActivity call.
	/// </summary>
	private bool actionState = false;
	
	
	void Start ()
	{
		loadInterface();
		SetActivity(false);
	}
	
	public void SetActivity(bool state)
	{
		if (state) updateInterface();
		
		ButtonScaleButtons.Visible(state);
		ButtonScaleWheel.Visible(state);
		
		Gas.enabled = Reverse.enabled = Brake.enabled = Wheel.draw = actionState = state;
	}
	
	void Update ()
	{
		if (actionState && Input.GetMouseButtonUp(0))
		{
			// The press area is split by horizontal position: with an inset 200 pixels wide,
			// sizeMinVal is 60, so the left 60 pixels lower the step, the right 60 raise it, and
			// the middle changes nothing.
			if (ButtonScaleButtons.Graphic.HitTest(Input.mousePosition))
			{
				float sizeMinVal = ButtonScaleButtons.Graphic.pixelInset.width*0.3f;
				// axisToPixel turns the viewport position into the inset's bottom-left pixel,
				// assuming the inset is centred; mouse positions share that bottom-left origin, so
				// Contains compares like with like.
				Rect placementOp = new Rect(axisToPixel(ButtonScaleButtons.Graphic.transform.position.x, Screen.width, ButtonScaleButtons.Graphic.pixelInset.width*0.5f), axisToPixel(ButtonScaleButtons.Graphic.transform.position.y, Screen.height, ButtonScaleButtons.Graphic.pixelInset.height*0.5f), ButtonScaleButtons.Graphic.pixelInset.width, ButtonScaleButtons.Graphic.pixelInset.height);
				
				// min/max für Pfeile
				Rect pfeilMin = new Rect(placementOp.x, placementOp.y, sizeMinVal, placementOp.height);
				Rect pfeilMax = new Rect(placementOp.x+(placementOp.width-sizeMinVal), placementOp.y, sizeMinVal, placementOp.height);
				
				if (pfeilMin.Contains(Input.mousePosition))
				{
					GlobalInit.Setting.ControlButtonSize --;
				}
				else if (pfeilMax.Contains(Input.mousePosition))
				{
					GlobalInit.Setting.ControlButtonSize ++;
				}
				
				// Positive steps are labelled with a leading plus and others as they are, for
				// example +2, 0 or -3.
				ButtonScaleButtons.TextMsgReplace((GlobalInit.Setting.ControlButtonSize > 0) ? "+"+GlobalInit.Setting.ControlButtonSize.ToString() : GlobalInit.Setting.ControlButtonSize.ToString());
			}
			
			
			if (ButtonScaleWheel.Graphic.HitTest(Input.mousePosition))
			{
				float sizeMinVal = ButtonScaleWheel.Graphic.pixelInset.width*0.3f;
				Rect placementOp = new Rect(axisToPixel(ButtonScaleWheel.Graphic.transform.position.x, Screen.width, ButtonScaleWheel.Graphic.pixelInset.width*0.5f), axisToPixel(ButtonScaleWheel.Graphic.transform.position.y, Screen.height, ButtonScaleWheel.Graphic.pixelInset.height*0.5f), ButtonScaleWheel.Graphic.pixelInset.width, ButtonScaleWheel.Graphic.pixelInset.height);
				
				// min/max für Pfeile
				Rect pfeilMin = new Rect(placementOp.x, placementOp.y, sizeMinVal, placementOp.height);
				Rect pfeilMax = new Rect(placementOp.x+(placementOp.width-sizeMinVal), placementOp.y, sizeMinVal, placementOp.height);
				
				if (pfeilMin.Contains(Input.mousePosition))
				{
					GlobalInit.Setting.ControlWheelSize --;
				}
				else if (pfeilMax.Contains(Input.mousePosition))
				{
					GlobalInit.Setting.ControlWheelSize ++;
				}
				
				ButtonScaleWheel.TextMsgReplace((GlobalInit.Setting.ControlWheelSize > 0) ? "+"+GlobalInit.Setting.ControlWheelSize.ToString() : GlobalInit.Setting.ControlWheelSize.ToString());
			}
			
			
			// Runs on any release while active, even outside both buttons.
			updateInterface();
		}
	}
	
	/// <summary>
	/// Needs cornerOffset from loadInterface. Each step adds floor(6 × SizeMul) pixels: with
	/// SizeMul 1 and ControlButtonSize 2 the buttons are 112 + 12 = 124 pixels, inset from -62 to
	/// 62 so they stay centred on their positions.
	/// </summary>
	void updateInterface()
	{
		Vector2 rectSize = new Vector2(Screen.width, Screen.height);
		float val = GlobalInit.Setting.SizeMul;
		
		// Buttons
		int buttonHeight = Mathf.FloorToInt(112f*val) + Mathf.FloorToInt(6f*val) * GlobalInit.Setting.ControlButtonSize;
		Rect rectBt = new Rect(-(buttonHeight*0.5f), -(buttonHeight*0.5f), buttonHeight, buttonHeight);
		Gas.pixelInset = Reverse.pixelInset = Brake.pixelInset = rectBt;
		
		// Wheel
		Wheel.size = Mathf.FloorToInt(240f*val) + Mathf.FloorToInt(6f*val) * GlobalInit.Setting.ControlWheelSize;
		// GUI y runs downward, so this puts the wheel cornerOffset pixels from the bottom-left
		// corner; on a 720-pixel-high screen with size 240 and offset 25, y is 455 and texCenter.y
		// is 720 - 455 - 120 = 145.
		Wheel.placement = new Rect(Wheel.cornerOffset.x, rectSize.y-Wheel.size-Wheel.cornerOffset.y, Wheel.size, Wheel.size);
		Wheel.texCenter = new Vector2(Wheel.placement.x + Wheel.placement.width*0.5f, rectSize.y - Wheel.placement.y - Wheel.placement.height*0.5f);
	}
	
	void OnGUI()
	{
		if (Wheel.draw)
		{
			// The GUI matrix is saved and restored so the rotation about the wheel's centre plus
			// deltaPivot affects only this texture.
			Matrix4x4 backupGUI = GUI.matrix;
			GUIUtility.RotateAroundPivot(-Wheel.angle, Wheel.placement.center+Wheel.deltaPivot);
			GUI.DrawTexture(Wheel.placement, Wheel.texture);
			GUI.matrix = backupGUI;
		}
	}
	
	void loadInterface()
	{
		ButtonScaleButtons.TextMsgReplace((GlobalInit.Setting.ControlButtonSize > 0) ? "+"+GlobalInit.Setting.ControlButtonSize.ToString() : GlobalInit.Setting.ControlButtonSize.ToString());
		ButtonScaleWheel.TextMsgReplace((GlobalInit.Setting.ControlWheelSize > 0) ? "+"+GlobalInit.Setting.ControlWheelSize.ToString() : GlobalInit.Setting.ControlWheelSize.ToString());
		
		float val = GlobalInit.Setting.SizeMul;
		
		// Buttons
		int buttonHeight = Mathf.FloorToInt(112f*val) + Mathf.FloorToInt(6f*val) * GlobalInit.Setting.ControlButtonSize;
		Rect rectBt = new Rect(-(buttonHeight*0.5f), -(buttonHeight*0.5f), buttonHeight, buttonHeight);
		Gas.pixelInset = Reverse.pixelInset = Brake.pixelInset = rectBt;
		
		// Wheel
		Wheel.size = Mathf.FloorToInt(240f*val) + Mathf.FloorToInt(6f*val) * GlobalInit.Setting.ControlWheelSize;
		// The corner offset is set only here, so updateInterface depends on this having run first.
		Wheel.cornerOffset = new Vector2(Mathf.FloorToInt(25f*val),Mathf.FloorToInt(25f*val));
		Wheel.held = false;
		Wheel.placement = new Rect(Wheel.cornerOffset.x, Screen.height-Wheel.size-Wheel.cornerOffset.y, Wheel.size, Wheel.size);
		Wheel.texCenter = new Vector2(Wheel.placement.x + Wheel.placement.width*0.5f, Screen.height - Wheel.placement.y - Wheel.placement.height*0.5f);
		Wheel.draw = true;
	}
	
	float axisToPixel (float relativePlacement, float screenAxisSize, float halfTexSize)
	{
		return screenAxisSize * relativePlacement - halfTexSize;
	}
}
