using System;
using Microsoft.Maui.Controls;
using Widgets.Core;
using Widgets.Maui.Controls;

namespace CalroVio.Pages
{
	/// <summary>
	/// Содержимое MAUI-страницы - WidgetsHostControl.
	/// 
	/// Хосты виджеты на MAUI мащстабе.
	/// Не могут на весь экран, но могут на весь контент.
	/// </summary>
	public class WidgetsHostPage : ContentPage
	{
		readonly WidgetsHostControl _host;
		
		/// <summary>
		/// Задать или получить Widget. Хостится на весь MAUI-контент.
		/// </summary>
		public AWidget ContentWidget
		{
			get => _host.Content;
			set => _host.Content = value;
		}

		/// <summary>
		/// Hотификация нажатия кнопки назад на Android. Возвращает true, если обработано событие и false, если нет.
		/// Если установлен в null, страница закроется по умолчанию
		/// </summary>
		public Func<bool>? BackPressedCommand;
		
		public WidgetsHostPage()
		{
			_host = new WidgetsHostControl();
			// The host control becomes the whole page content, so ContentWidget fills the content
			// area.
			Content = _host;
		}
 
		protected override bool OnBackButtonPressed()
		{
			// When a command is set, its result replaces the default handling, and the base method
			// is not called even when the command returns false.
			if (BackPressedCommand != null)
				return BackPressedCommand();
			else
				return base.OnBackButtonPressed();
		}
	}
}
