using System;

namespace CalroVio.NewPages;

public interface IAnimation
{
   double GetValue(TimeSpan time);
}

public interface IFiniteAnimation : IAnimation
{
   TimeSpan Duration { get; }
}
