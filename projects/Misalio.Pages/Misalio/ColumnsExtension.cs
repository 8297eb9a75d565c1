/*
 * Builds a Grid column collection from a short width list written in XAML, such as '100;4*,2*'.
 * ProvideValue splits Source into trimmed pieces and turns each piece, in order, into one
 * ColumnDefinition. The result is returned as the markup value.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Misalio {
    /// <summary>
    /// Sample: ColumnDefinition="{xf:Columns '100;4*,2*,4*;100, 80'}"
    /// from left to right: 100 px, 4 portion, 2 portion, 4 portion, 100px, 80px
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ColumnsExtension : IMarkupExtension {
        public string Source { get; set; }

        public Object ProvideValue(IServiceProvider serviceProvider) {
            // Semicolons, commas and slashes all separate pieces the same way. Any grouping they
            // show is only for the reader. If Source is null, Split throws a
            // NullReferenceException.
            var split			= Source.Split(';', ',', '/').Select(it => it.Trim()).ToList();
            var columnCollection= new ColumnDefinitionCollection();

            foreach(var item in split) {
                // The match is exact and case-sensitive, so "Auto" falls through to the numeric
                // branch and fails to parse.
                if(item == "auto") {
                    columnCollection.Add(new ColumnDefinition(){ Width = new GridLength(0, GridUnitType.Auto) });
                }else if(item == "*") {
                    columnCollection.Add(new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) });
                }else if(item.EndsWith("*")) {
                    // Example: "4*" becomes Star 4. Numbers are parsed with the invariant culture,
                    // so "1.5*" works in every locale.
                    columnCollection.Add(new ColumnDefinition(){ Width = new GridLength(double.Parse(item.Replace("*", ""), CultureInfo.InvariantCulture), GridUnitType.Star) });
                }else {
                    // A plain number becomes a fixed width, so "100" is Absolute 100. An empty
                    // piece, for example from a trailing separator, makes double.Parse throw a
                    // FormatException.
                    columnCollection.Add(new ColumnDefinition(){ Width = new GridLength(double.Parse(item.Replace("*", ""), CultureInfo.InvariantCulture), GridUnitType.Absolute) });
                }
            }

            return columnCollection;
        }
    }
}
