/*
 * Computes values between two bounds over time and, for Animation, pushes them to callbacks.
 * Animation is set up by chained With* calls on one instance. Play then polls the clock about
 * every millisecond and passes GetValue results to the callback until the duration has passed.
 * SequenceAnimation and PingPongInfiniteAnimation only read Duration and GetValue of the
 * animations they wrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalroVio.NewPages
{
	internal interface IAnimation
	{
		double GetValue(TimeSpan time);
	}

	internal interface IFiniteAnimation : IAnimation
	{
		TimeSpan Duration { get; }
	}
	
	public class Animation : IFiniteAnimation
	{
		Action? _beginAction;
		Action? _finishAction;
		Action<double>? _callbackAction;

		TimeSpan _duration;
		Func<double, double>? _easing;

		double _startValue;
		double _endValue = 1;

		public TimeSpan Duration => _duration;

		public Animation WithBegin(Action action)
		{
			_beginAction = action;
			return this;
		}

		public Animation WithFinish(Action action)
		{
			_finishAction = action;
			return this;
		}
		
		public Animation WithCallback(Action<double> action)
		{
			_callbackAction = action;
			return this;
		}
		
		public Animation WithDuration(int durationMs)
		{
			_duration = TimeSpan.FromMilliseconds(durationMs);
			return this;
		}

		public Animation WithDuration(TimeSpan duration)
		{
			_duration = duration;
			return this;
		}

		public Animation WithEasing(Func<double, double> easing)
		{
			_easing = easing;
			return this;
		}

		public Animation WithBounds(double start, double end)
		{
			_startValue = start;
			_endValue = end;
			return this;
		}

		public async void Play()
		{
			if (_beginAction != null)
			{
				_beginAction();
				await Task.Delay(1);
			}

			// The start time is read after the begin action's yield, so that delay does not count
			// against the duration.
			var startTime = DateTime.UtcNow;
			while (true)
			{
				var now = DateTime.UtcNow;
				var timePassed = now - startTime;
				if (_duration <= timePassed) break;
				
				var progress = GetValue(timePassed);
				_callbackAction!(progress);

				await Task.Delay(1);
			}
			
			// With a finish action set, Play never passes _endValue to the callback, because the
			// finish action replaces that last step.
			if (_finishAction == null)
				_callbackAction!(_endValue);
			else
				_finishAction();
		}

		/// <summary>
		/// Значение между start и end в момент time с учётом easing.
		/// </summary>
		public double GetValue(TimeSpan time)
		{
			// TimeSpan division gives the elapsed fraction: 50 ms of 200 ms is 0.25, giving 2.5
			// for bounds 0..10 without easing. Zero time over a zero duration is NaN and returns
			// the start value.
			var absProgress = time/_duration;
			if (double.IsNaN(absProgress)) return _startValue;
			var effProgress = _easing != null ? _easing(absProgress) : absProgress;
			return _startValue + (_endValue-_startValue)*effProgress;
		}
		
		public static double EaseInCubic(double x)
		{
			return x * x * x;
		}
		
		public static double EaseOutCubic(double x)
		{
			return 1 - Math.Pow(1 - x, 3);
		}
		
		public static double EaseOutElastic(double x)
		{
			return x switch
			{
				< 0 => 0,
				> 1 => 1,
				_ => Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * ((2 * Math.PI) / 3)) + 1
			};
		}
		
		public static double EaseInOutCubic(double x)
		{
			return x < 0.5 ? 4 * x * x * x : 1 - Math.Pow(-2 * x + 2, 3) / 2;
		}
		
		public static double EaseInOutQuad(double x)
		{
			return x < 0.5 ? 2 * x * x : 1 - Math.Pow(-2 * x + 2, 2) / 2;
		}
		
		public static double EaseOutBack(double x)
		{
			// Gives 0 at x=0 and 1 at x=1 but overshoots in between, e.g. x=0.8 gives about 1.047.
			return 1 + 2.70158 * Math.Pow(x - 1, 3) + 1.70158 * Math.Pow(x - 1, 2);
		}
	}

	internal class SequenceAnimation : IFiniteAnimation
	{
		public TimeSpan Duration => _duration;
		
		readonly List<IFiniteAnimation> _animations = new();
		TimeSpan _duration;

		public SequenceAnimation AddAnimation(IFiniteAnimation animation)
		{
			_animations.Add(animation);
			_duration = _animations.Select(it => it.Duration).Aggregate(TimeSpan.Zero, (a, b) => a + b);
			return this;
		}

		public double GetValue(TimeSpan time)
		{
			// Skips children by subtracting their durations, e.g. children of 100 ms and 200 ms at
			// 150 ms give the second child's value at 50 ms.
			foreach (var animation in _animations)
			{
				if (time < animation.Duration)
				{
					return animation.GetValue(time);
				}

				time -= animation.Duration;
			}

			// Past the end, the last child's final value holds, and Last throws on an empty
			// sequence.
			var anim = _animations.Last();
			return anim.GetValue(anim.Duration);
		}
	}

	class PingPongInfiniteAnimation : IAnimation
	{
		readonly IFiniteAnimation _animation;
		public PingPongInfiniteAnimation(IFiniteAnimation animation)
		{
			_animation = animation;
		}

		public float GetValueF(TimeSpan time)
		{
			return (float)GetValue(time);
		}

		public double GetValue(TimeSpan time)
		{
			// Cycles modulo 2 play forward below 1 and are mirrored via 2 - q above it, so a 1 s
			// child at 1.5 s gives its value at 0.5 s.
			var q = time/_animation.Duration;
			q %= 2;
			if (q < 1)
			{
				return _animation.GetValue(_animation.Duration * q);
			}

			q = 2 - q;
			return _animation.GetValue(_animation.Duration * q);
		}
	}
}
