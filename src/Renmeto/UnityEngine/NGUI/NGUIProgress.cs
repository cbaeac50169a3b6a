/*
 * A two-layer progress bar. The integer counts Total, Occupy1 and Occupy2 become fill ratios for
 * two foreground widgets, and an optional label shows the larger occupied count against the total.
 * Setting any count recomputes the affected fill amounts and the label. Value1 and Value2 read and
 * write fillAmount directly, clamped to 0..1. Awake zeroes everything, while Start and Reset make
 * both foregrounds horizontally filled and lift Foreground2 above Foreground1 when they share a
 * depth.
 */
using System;
using UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

namespace Renmeto.UnityEngine.NGUI {
	public class NGUIProgress : ANGUIBase {
		private const string TEXT_FORMAT = "{0} / {1}";
		
		public UIWidget Foreground1;
		public UIWidget Foreground2;
		public UIWidget Background;
		public UILabel SimpleTextLabel;
		
			
		private int total = 0;
		private int occupy1 = 0;
		private int occupy2 = 0;
		
		public int Total {
			get {
				return total;	
			}
			set {
				total = value;
				// Both ratios are recomputed, so the counts may be set in any order. For example,
				// occupy1 of 50 over a total of 200 fills 0.25, and an occupy above the total
				// clamps to 1.
				Value1 = (float)(this.occupy1) / (float)this.total;	
				Value2 = (float)(this.occupy2) / (float)this.total;
				ShowSimpleText();
			}
		}
		
		public int Occupy1 {
			get {
				return occupy1;	
			}
			set {
				occupy1 = value;
				Value1 = (float)(this.occupy1) / (float)this.total;
				ShowSimpleText();
			}
		}
		
		public int Occupy2 {
			get {
				return occupy2;	
			}
			set {
				occupy2 = value;
				Value2 = (float)(this.occupy2) / (float)this.total;
				ShowSimpleText();
			}
		}
		
		public float Value1 {
			get {
				return ForegroundValue(Foreground1);
			}
			set {
				ForegroundValue(Foreground1, value);	
			}
		}
		
		public float Value2 {
			get {
				return ForegroundValue(Foreground2);
			}
			set {
				ForegroundValue(Foreground2, value);		
			}
		}
		
		public float Alpha {
			get {
				return gameObject.GetAlpha();
			}
			set {
				float v = Mathf.Clamp01(value);
				gameObject.SetAlpha(v);
			}
		}
		
		private void Awake() {
			Clear();	
		}
		

		
		private void ShowSimpleText() {
			if (this.SimpleTextLabel != null) {
				// Shows the larger occupied count: 30 and 80 of 100 give "80 / 100".
				this.SimpleTextLabel.text = String.Format(TEXT_FORMAT, this.occupy1 > this.occupy2 ? this.occupy1 : this.occupy2 , this.total);
			}
		}
	
		private void ClearSimpleText() {
			if (this.SimpleTextLabel != null) {
				this.SimpleTextLabel.text = String.Format(TEXT_FORMAT, 0, 0);
			}	
		}
		
		/// <summary>
		/// Reads the fill of a UISprite or UITexture; null or any other type gives 0.
		/// </summary>
		private float ForegroundValue(UIWidget w) {
			if (w != null) {
				if ( w is UISprite ) {
					return ((UISprite)w).fillAmount;
				} else if ( w is UITexture ) {
					return ((UITexture)w).fillAmount;
				}
			}
			return 0.0f;		
		}
		
		private void ForegroundValue(UIWidget w, float v) {
			v = Mathf.Clamp01(v);
			// Writes only to UIBasicSprite widgets; other types and null are ignored.
			if (w != null && w is UIBasicSprite) {
				(w as UIBasicSprite).fillAmount = v;
			}
		}
		
		private void SetFillDirection(UIWidget w, UIBasicSprite.FillDirection fillDirection) {
			if (w != null && w is UIBasicSprite) {
				UIBasicSprite sp = (UIBasicSprite) w;
				sp.fillDirection = fillDirection;
			}
		}
		
		private void SetFillType(UIWidget w, UIBasicSprite.Type t) {
			if (w != null && w is UIBasicSprite) {
				UIBasicSprite sp = (UIBasicSprite) w;
				sp.type = t;
			}
		}
		
		private void defaultForegroundSetting() {		
			SetFillType(Foreground1, UIBasicSprite.Type.Filled);
			SetFillDirection(Foreground1, UIBasicSprite.FillDirection.Horizontal);
			
			SetFillType(Foreground2, UIBasicSprite.Type.Filled);
			SetFillDirection(Foreground2, UIBasicSprite.FillDirection.Horizontal);
			
			// Equal depths would leave the draw order undefined, so Foreground2 is moved one step
			// above.
			if (Foreground1 != null && Foreground2 != null && Foreground1.depth == Foreground2.depth) {
				Foreground2.depth ++;	
			}
		}
		
		private void Start() {
			defaultForegroundSetting();	
		}

		public override void Clear ()
		{
			this.Value1 = 0;
			this.Value2 = 0;
			
			// The fields are written directly rather than through the properties, whose setters
			// would recompute ratios against a zero total.
			this.total = 0;
			this.occupy1 = 0;
			this.occupy2 = 0;
			ClearSimpleText();
			base.Clear ();
		}	
		
		public override void Reset ()
		{
			defaultForegroundSetting();
			base.Reset ();
		}
		
		public void FindAndSetForeground1 (string childName)
		{
			// Searches the child hierarchy for a named UIWidget; an empty name or no match keeps
			// the current foreground.
			if (!string.IsNullOrEmpty(childName)) {
				UIWidget w = transform.FindChildComponent<UIWidget> (childName);
				
				if (w != null) {
					this.Foreground1 = w;	
				}
			}
		}

		public void FindAndSetForeground2 (string childName)
		{
			if (!string.IsNullOrEmpty(childName)) {
				UIWidget w = transform.FindChildComponent<UIWidget> (childName);
				
				if (w != null) {
					this.Foreground2 = w;	
				}
			}
		}
	}
}
