/*
 * Builds a Grid row collection from a width list such as '100;4*,2*'. Each trimmed piece becomes
 * one RowDefinition, in order. "auto" maps to Auto, "*" to Star 1, "n*" to Star n, and a plain
 * number to an Absolute height.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Misalio {
    /// <summary>
    /// RowDefinition="{xf:Rows '100;4*,2*,4*;100, 80'}"
    /// from top to bottom: 100px, 4 portion, 2 portion, 4 portion, 100px, 80px
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class RowsExtension : IMarkupExtension {
        public string Source { get; set; }

        public Object ProvideValue(IServiceProvider serviceProvider) {
            // Semicolons, commas and slashes are interchangeable separators. If Source is null,
            // Split throws a NullReferenceException.
            var split			= Source.Split(';', ',', '/').Select(it => it.Trim()).ToList();
            var rowCollection= new RowDefinitionCollection();

            foreach(var item in split) {
                if(item == "auto") {
                    rowCollection.Add(new RowDefinition(){ Height = new GridLength(0, GridUnitType.Auto) });
                }else if(item == "*") {
                    rowCollection.Add(new RowDefinition(){ Height = new GridLength(1, GridUnitType.Star) });
                }else if(item.EndsWith("*")) {
                    rowCollection.Add(new RowDefinition(){ Height = new GridLength(double.Parse(item.Replace("*", ""), CultureInfo.InvariantCulture), GridUnitType.Star) });
                }else {
                    // An empty or non-numeric piece, such as "" after a trailing separator or
                    // "Auto" in capitals, makes double.Parse throw a FormatException.
                    rowCollection.Add(new RowDefinition(){ Height = new GridLength(double.Parse(item.Replace("*", ""), CultureInfo.InvariantCulture), GridUnitType.Absolute) });
                }
            }

            return rowCollection;
        }
    }

}
