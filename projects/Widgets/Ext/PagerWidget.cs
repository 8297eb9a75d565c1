/*
 * Lays pages out side by side in one host container and scrolls them by moving the host's X.
 * PagerGesture turns finger events into pager calls: down records the starting page, move drags
 * the host, and up or cancel snaps to a page and publishes it through PageIndexValue. OnSize
 * reruns when the size or page list changes and gives each page the pager's size at X = width ×
 * index.
 */
using System;
using System.Threading.Tasks;
using Widgets.Core;
using static Widgets.Core.MathExt;
using static Widgets.Core.WidgetUtils;

namespace Widgets.Ext
{
	/// <summary>
	/// Странички которые можно листать веёрогром.
	/// </summary>
	class PagerWidget : ContainerWidget
	{
		class PagerGesture : CustomGesture
		{
			readonly PagerWidget _pager;
			public PagerGesture(PagerWidget pager)
			{
				_pager = pager;
			}
			public override void OnEvent(AGestureEvent gestureEvent)
			{
				switch (gestureEvent) {
					case FingerDownEvent e: Down(e.X, e.Y); break;
					case FingerMoveEvent e: Move(e.X, e.Y); break;
					case FingerUpEvent e: Up(e.X, e.Y); break;
					case FingerCancelEvent e: Cancel(e.X, e.Y); break;
				}
			}
			float _x;
			Vector2 _down;
			bool _moved;
			
			void Down(float x, float y)
			{
				_x = x;
				_down = (x, y);
				_moved = false;
				_pager.FingerDownAnimated();
			}
			
			public void Move(float x, float y)
			{
				_pager.MovePages(x - _x);
				_x = x;
				// Once the finger strays more than 5 units from where it went down, the gesture
				// can no longer count as a tap, even if the finger returns.
				if ((_down - (Vector2)(x, y)).Length() > 5)
				{
					_moved = true;
				}
			}
			
			public void Up(float x, float y)
			{
				bool tap = (_down - (Vector2)(x, y)).Length() < 5 && !_moved;
				_pager.FingerUpAnimated(tap);
			}

			public void Cancel(float x, float y)
			{
				_pager.FingerUpAnimated(false);
			}
		}

		// я не хотел контейнер, сделал ибо было просто
		readonly ContainerWidget _host;
		
		/// <summary>
		/// Страницы
		/// </summary>
		public ImmutableList<AWidget> Pages
		{
			get { return _host.Widgets; }
			set { _host.Widgets = value; }
		}
		
		/// <summary>
		/// Текущая страница
		/// </summary>
		public readonly BindableValue<int> PageIndexValue = new(0);
		
		public PagerWidget()
		{
			_host = new ContainerWidget();
			Widgets = _host;
			Gestures.Add(new PagerGesture(this));
			Subscribe(SizeValue, OnSize);
			Subscribe(_host.WidgetsValue, OnSize);
		}
		
		void OnSize()
		{
			var (w, h) = Size;
			var widgets = _host.Widgets;
			_host.Size = (w * widgets.Count, h);
			for (int i = 0, n = widgets.Count; i < n; ++i)
			{
				var w2 = widgets[i];
				w2.Position = (w * i, 0f);
				w2.Size = Size;
			}
		}

		int _downPage;
		
		void FingerDownAnimated()
		{
			_downPage = (int)Math.Round(XToPage(_host.X));
		}
		
		internal async void FingerUpAnimated(bool tap)
		{
			int newpage;
			if (tap)
			{
				// A tap advances one page and stays on the last page at the end.
				newpage = Math.Min(_downPage+1, _host.Widgets.Count-1);
			}
			else
			{
				var pageX = PageToX(_downPage);
				var hostX = _host.X;
				// A drag under 20% of the width snaps back, and a longer one moves one page in the
				// drag direction. With width 300, start page 1 at X -300 and host at -200, the gap
				// of 100 exceeds 60, so XToPage(0) gives page 0.
				if (Math.Abs(pageX-hostX) < Width*0.2)
				{
					newpage = _downPage;
				}
				else if (hostX > pageX)
				{
					newpage = (int)XToPage(pageX + Width);
				}
				else
				{
					newpage = (int)XToPage(pageX - Width);
				}
			}
			var newX = PageToX(newpage);
			// Each of three steps halves the remaining distance, e.g. -200 toward 0 goes to -100,
			// -50 and -25, then lands exactly on 0.
			for (int i = 0; i < 3; i++)
			{
				_host.X = Clamp((_host.X + newX)/2);
				await Task.Delay(1);
			}

			_host.X = Clamp(newX);
			PageIndexValue.Value = newpage;
		}

		void MovePages(float dx)
		{
			var newx = _host.X + dx;
			_host.X = Clamp(newx);
		}

		float Clamp(float x)
		{
			// Valid X runs from 0 down to -(count-1) × width, e.g. -600 to 0 for three pages of
			// width 300.
			if (x >= 0) return 0;
			var max = -(_host.Widgets.Count-1) * Width;
			if (x <= max) return max;
			return x;
		}
		
		float XToPage(float x)
		{
			return -Clamp(x) / Width;
		}
		
		float PageToX(float page)
		{
			return Clamp(-(page*Width));
		}

		public void NextPage()
		{
			_downPage = PageIndexValue.Value;
			FingerUpAnimated(true);
		}
	}
}
