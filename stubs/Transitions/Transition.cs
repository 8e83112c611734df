// Stand-in for the Transitions library's Transition: moves numeric properties to their destinations on a WinForms timer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Transitions
{
	public class Transition
	{
		private readonly ITransitionType _type;
		private readonly List<Item> _items = new List<Item>();
		private Timer _timer;
		private Stopwatch _watch;

		public Transition(ITransitionType transitionMethod)
		{
			_type = transitionMethod;
		}

		public event EventHandler<Args> TransitionCompletedEvent;

		public static void run(object target, string strPropertyName, object destinationValue, ITransitionType transitionMethod)
		{
			var transition = new Transition(transitionMethod);
			transition.add(target, strPropertyName, destinationValue);
			transition.run();
		}

		public void add(object target, string strPropertyName, object destinationValue)
		{
			var property = target.GetType().GetProperty(strPropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property == null) throw new ArgumentException($"Property '{strPropertyName}' not found on {target.GetType()}.");
			_items.Add(new Item
			{
				Target = target,
				Property = property,
				Start = Convert.ToDouble(property.GetValue(target, null)),
				End = Convert.ToDouble(destinationValue)
			});
		}

		public void run()
		{
			_watch = Stopwatch.StartNew();
			_timer = new Timer { Interval = 15 };
			_timer.Tick += (s, e) => step();
			_timer.Start();
		}

		private void step()
		{
			var progress = _type.GetProgress(_watch.Elapsed.TotalMilliseconds);
			foreach (var item in _items)
			{
				var value = item.Start + (item.End - item.Start) * progress;
				item.Property.SetValue(item.Target, Convert.ChangeType(Math.Round(value, item.Property.PropertyType == typeof(int) ? 0 : 6), item.Property.PropertyType), null);
			}
			if (progress < 1.0) return;

			_timer.Stop();
			_timer.Dispose();
			TransitionCompletedEvent?.Invoke(this, new Args());
		}

		public class Args : EventArgs
		{
		}

		private class Item
		{
			public object Target;
			public PropertyInfo Property;
			public double Start;
			public double End;
		}
	}
}
