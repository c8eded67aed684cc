/*
 * Pairs an integer with its text and raises PropertyChanged for either one only when an assignment
 * actually changes it.
 */
using System;
using System.ComponentModel;

namespace ELNORO.RalnoRo.PageModels.Weather {
	public class ValueTextItem : INotifyPropertyChanged {
		private int _value;
		private string _text;

		public int Value {
			get => _value;
			set {
				if (_value == value) {
					return;
				}
				_value = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Value)));
			}
		}
		public string Text {
			get => _text;
			set {
				// Ordinal comparison, so a change of letter case counts as a change, and null
				// equals null.
				if (string.Equals(_text, value, StringComparison.Ordinal)) {
					return;
				}
				_text = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
			}
		}

		/// <summary>
		/// Keeps subscribers out of serialized state.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
			PropertyChanged?.Invoke(this, eventArgs);
		}
	}
}
