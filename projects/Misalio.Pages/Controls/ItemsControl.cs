/*
 * Renders one view per item of ItemsSource: whenever ItemsSource, ItemTemplate or ItemsLayout is
 * set, or an observable source reports any change, the whole content is rebuilt from scratch. The
 * layout comes from the ItemsLayout template, or a StackLayout when there is none, and each item's
 * view gets the item as its binding context.
 */
using System.Collections;
using System.Collections.Specialized;
using Microsoft.Maui.Controls;

namespace Controls
{
	/// <summary>
	/// Показывает по одному ItemTemplate на каждый элемент ItemsSource внутри раскладки из ItemsLayout.
	/// </summary>
	public class ItemsControl : ContentView
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsControl), propertyChanged: Refresh);
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsControl), propertyChanged: Refresh);
		public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(DataTemplate), typeof(ItemsControl), propertyChanged: Refresh);

		public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
		public DataTemplate ItemsLayout { get => (DataTemplate)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }

		static void Refresh(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (ItemsControl)bindable;
			// The old collection is unhooked so it stops rebuilding this control; when a template
			// property changes, oldValue is a DataTemplate and both checks do nothing.
			if (oldValue is INotifyCollectionChanged oldItems)
				oldItems.CollectionChanged -= control.OnCollectionChanged;
			if (newValue is INotifyCollectionChanged newItems)
				newItems.CollectionChanged += control.OnCollectionChanged;
			// A template whose content is not a Layout falls back to a StackLayout.
			var layout = control.ItemsLayout?.CreateContent() as Layout ?? new StackLayout();
			// Without an item template the content is an empty layout, whatever the source holds.
			if (control.ItemTemplate != null)
			{
				foreach (var item in control.ItemsSource ?? Array.Empty<object>())
				{
					// Every rebuild creates fresh views for all items; none are reused.
					var view = (View)control.ItemTemplate.CreateContent();
					view.BindingContext = item;
					layout.Children.Add(view);
				}
			}
			control.Content = layout;
		}

		/// <summary>
		/// Add, remove or reset all lead to the same full rebuild.
		/// </summary>
		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh(this, null, null);
	}
}
