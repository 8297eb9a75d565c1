/*
 * Shared plumbing for widget pages: a controller that attaches its page and back handler to a
 * WidgetsHostPage, and a page base with loading and no-internet overlays. The visibility of those
 * overlays backs the Loading and NoInternet flags. PostRunAsync undoes both assignments made by
 * PreRunAsync.
 */
using System;
using System.Threading.Tasks;
using CalroVio.Pages;
using Utils;
using Widgets.Core;
using Widgets.Ext;
using static Widgets.Ext.LayoutParamsUtils;
using static Widgets.Core.ImmutableListExt;

namespace CalroVio.NewPages
{
	internal class DefaultPageControllerBase
	{
		/// <summary>
		/// Страница, которой управляем.
		/// </summary>
		public virtual DefaultPageWidgetBase Page { get; }

		/// <summary>
		/// Обработка аппаратной кнопки «назад». Возвращает true, если обработано.
		/// </summary>
		public virtual bool HardwareClose() => true;

		public Task PreRunAsync(WidgetsHostPage page)
		{
			page.ContentWidget = Page;
			// Until PostRunAsync clears it, back presses go to HardwareClose. Its default of true
			// marks them handled, so the host page does not close by default.
			page.BackPressedCommand = HardwareClose;
			return Task.CompletedTask;
		}

		public Task PostRunAsync(WidgetsHostPage page)
		{
			page.BackPressedCommand = null;
			page.ContentWidget = null;
			return Task.CompletedTask;
		}

		public async void WithCheckInternet(Action action)
		{
			// Shows the loading overlay and waits one frame before the network check. On success
			// the action runs with Loading still true, so clearing it is left to the action.
			Page.Loading = true;
			await Tasks.NextFrame();
			if (await Misalio.MisalioApi.CheckInternet()) {
				action();
			} else {
				Page.NoInternet = true;
				Page.Loading = false;
			}
		}
	}
	
	internal class DefaultPageWidgetBase : OverflowWidget
	{
		protected readonly NoInternetWidget _noInternet;
		protected readonly LoadingWidget _loading;
		
		public virtual bool Loading
		{
			get => _loading.Visible;
			set => _loading.Visible = value;
		}
		
		public virtual bool NoInternet
		{
			get => _noInternet.Visible;
			set => _noInternet.Visible = value;
		}
		
		public DefaultPageWidgetBase(ImageRepository imageRepository)
		{
			// Both overlays are created here but not added to Widgets.
			_loading = new LoadingWidget();
			
			_noInternet = new NoInternetWidget(imageRepository);
		}
	}

	internal class LoadingWidget : OverflowWidget
	{
		public LoadingWidget()
		{
			// полупрозрачное затемнение
			var fill = new BorderWidget()
			{ FillColor = 0x00000059u };
			
			// белый фон
			var back = new BorderWidget
				{
					FillColor = (255, 255, 255),
					Radius = 100,
				};

			// надпись
			var text = new TextWidget
				{
					Text = "LOADING",
					TextColor = ImageRepository.ColorBlueMain,
					FontSize = 16,
				};

			var content = new OverflowWidget
			{
				Widgets = (back, text),
				LayoutParams = new LayoutParams().WithSize(164,50),
			};

			// Перехватываем нажатия, чтобы они не доходили до страниц ниже
			Gestures.Add(new SimpleClickGesture(null));

			Widgets = (fill, content);
			
			Visible = false;
		}
	}
}
