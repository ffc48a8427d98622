/*
 * A WPF button that stands for one keyboard key and reacts to the note being played. Coercion
 * callbacks on IsStudyMode and CurrentPlayNote set the IsStudyAlwaysShow and IsKeyPressed
 * properties, which a style keyed to this type can bind to. A note is matched against the button's
 * CommandParameter as text, so each key's CommandParameter must hold its key name.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
	public class KeyButton : Button
	{
		static KeyButton()
		{
			// Makes WPF look up a default style keyed by KeyButton instead of Button's, so the
			// control's template comes from that style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyButton), new FrameworkPropertyMetadata(typeof(KeyButton)));
			
		}
		/// <summary>
		/// 闯关模式Property
		/// </summary>
		public static readonly DependencyProperty IsStudyModeProperty =
			DependencyProperty.Register("IsStudyMode", typeof(bool), typeof(KeyButton),
				new PropertyMetadata { DefaultValue = false,CoerceValueCallback = (d, baseValue) =>
				{
					var keyButton = (KeyButton) d;
					var isStudyMode = (bool) baseValue;
					// Leaving study mode hides the indicator. Entering it changes nothing until a
					// matching note arrives. The value is returned unchanged, so the callback
					// exists only for this side effect.
					if (!isStudyMode)
					{
						keyButton.IsStudyAlwaysShow = Visibility.Collapsed;
					}
					return isStudyMode;
				} });
		/// <summary>
		/// 是否为闯关模式
		/// </summary>
		public bool IsStudyMode
		{
			get { return (bool)GetValue(IsStudyModeProperty); }
			set { SetValue(IsStudyModeProperty, value); }
		}
		/// <summary>
		/// 当前播放音符Property
		/// </summary>
		public static readonly DependencyProperty CurrentPlayNoteProperty =
			DependencyProperty.Register("CurrentPlayNote", typeof(MusicNoteModel), typeof(KeyButton),new PropertyMetadata
			{
				DefaultValue = null,
				CoerceValueCallback = (d, baseValue) =>
			{
				var keyButton = (KeyButton) d;
				var current = (MusicNoteModel) baseValue;
				// A null note is returned as is, with no visual change.
				if (current != null)
				{
					//当前音符==按键值的时候
					var isAct = current.KeyName == keyButton.CommandParameter.ToString();
					// Only in study mode does the indicator follow the note: it is shown on a
					// matching key and collapsed on a non-matching one.
					if (keyButton.IsStudyMode)
					{
						keyButton.IsStudyAlwaysShow = isAct ? Visibility.Visible : Visibility.Collapsed;
					}
					//用户播放，键值按下的时候
					if (isAct)
					{
						// Any matching note sets the pressed flag, in study mode or not. The
						// callback passed to TimerHelper.Deley with 150 clears the flag again,
						// which gives a short press.
						keyButton.IsKeyPressed = true;
						TimerHelper.Deley(150, () =>
						{
							keyButton.IsKeyPressed = false;
						});
					}
				}
				return current;

			}});
		/// <summary>
		/// 当前播放音符
		/// </summary>
		public MusicNoteModel CurrentPlayNote
		{
			get { return (MusicNoteModel)GetValue(CurrentPlayNoteProperty); }
			set { SetValue(CurrentPlayNoteProperty, value); }
		}
		/// <summary>
		/// 当前音符显示状态Property
		/// </summary>
		public static readonly DependencyProperty IsStudyAlwaysShowProperty =
			DependencyProperty.Register("IsStudyAlwaysShow", typeof(Visibility), typeof(KeyButton), new PropertyMetadata(Visibility.Collapsed));
		/// <summary>
		/// 当前音符显示状态
		/// </summary>
		public Visibility IsStudyAlwaysShow
		{
			get { return (Visibility)GetValue(IsStudyAlwaysShowProperty); }
			set { SetValue(IsStudyAlwaysShowProperty, value); }
		}
		/// <summary>
		/// 按键是否按下
		/// </summary>
		public static readonly DependencyProperty IsKeyPressedProperty = DependencyProperty.Register("IsKeyPressed", typeof(bool),
			typeof(KeyButton), new PropertyMetadata(false));
		/// <summary>
		/// 按键是否按下
		/// </summary>
		public bool IsKeyPressed
		{
			get { return (bool)GetValue(IsKeyPressedProperty); }
			set { SetValue(IsKeyPressedProperty, value); }
		}


	}

}
