/*
 * Provides a ContentView with bindable Command, Text, Icon, IconSize, InTappedEffect and
 * AnimatedCommand values. The constructor points AnimatedCommand at a routine that sets
 * InTappedEffect for about 100 ms, clears it, and then executes Command. Because of this, the
 * visual flag always changes before the bound action runs.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;

namespace Misalio.Views {
	public class ButtonSecondary : ContentView {
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ButtonSecondary), null, BindingMode.TwoWay);
		public ICommand Command {
			get {
				return (ICommand)GetValue(CommandProperty);
			}set {
                SetValue(CommandProperty, value);
			}
		}

		public static readonly BindableProperty TextProperty	= BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonSecondary), null, BindingMode.TwoWay);
		public string Text {
			get {
				return (string)GetValue(TextProperty);
			} set {
				SetValue(TextProperty, value);
			}
		}
		
		public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(ButtonSecondary), null, BindingMode.TwoWay);
		public string Icon {
			get {
				return (string)GetValue(IconProperty);
			} set {
                SetValue(IconProperty, value);
			}
		}
		
		/// <summary>
		/// The default is 0.0 and the binding is two-way by default.
		/// </summary>
		public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(ButtonSecondary), 0.0, BindingMode.TwoWay);
		public double IconSize {
			get {
				return (double)GetValue(IconSizeProperty);
			} set {
				SetValue(IconSizeProperty, value);
			}
		}

		public static readonly BindableProperty InTappedEffectProperty	= BindableProperty.Create(nameof(InTappedEffect), typeof(bool), typeof(ButtonSecondary), null, BindingMode.TwoWay);
		public bool InTappedEffect {
			get {
				return (bool)GetValue(InTappedEffectProperty);
			} set {
				SetValue(InTappedEffectProperty, value);
			}
		}

		public static readonly BindableProperty AnimatedCommandProperty = BindableProperty.Create(nameof(AnimatedCommand), typeof(ICommand), typeof(ButtonSecondary), null, BindingMode.TwoWay);
		public ICommand AnimatedCommand {
			get {
				return (ICommand)GetValue(AnimatedCommandProperty);
			} set {
				SetValue(AnimatedCommandProperty, value);
			}
		}
		
		public ButtonSecondary() {
			// A value later assigned to AnimatedCommand, for example by a binding, replaces this
			// command.
			AnimatedCommand = new Command(OnAnimatedCommand);
		}
		/// <summary>
		/// The caller is not blocked. Overlapping taps each run their own raise, wait, clear and
		/// execute sequence.
		/// </summary>
		private async void OnAnimatedCommand(object obj) {
			this.InTappedEffect = true;
			await Task.Delay(100);
			this.InTappedEffect = false;
			await Task.Delay(1);

			// The parameter passed is always null. If no Command is set when the delays end,
			// nothing executes.
			this.Command?.Execute(null);
		}
	}
}
