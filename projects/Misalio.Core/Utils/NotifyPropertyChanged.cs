/*
 * Base class for bindable objects: Setter stores a new value and raises PropertyChanged for one or
 * more names, doing nothing when the value is equal to the current one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Utils;

public class NotifyPropertyChanged : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void Setter<T>(ref T field, T value, [CallerMemberName] string name = null) =>
        Setter(ref field, value, new[] { name });

    /// <summary>
    /// The field is set before the events so handlers read the new value; extra names let dependent
    /// properties refresh, and an equal value by default equality raises nothing.
    /// </summary>
    protected void Setter<T>(ref T field, T value, params string[] names)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;
        field = value;
        foreach (var name in names)
            RaiseChanged(name);
    }

    protected void RaiseChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
