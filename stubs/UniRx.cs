// Small replacement for the UniRx library, which no registry here serves: only the members that the
// scripts call, handing the work on to System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx {
	public struct Unit { public static readonly Unit Default; }

	public interface IObservable<T> : System.IObservable<T> { }

	public class Wrapper<T> : IObservable<T> {
		protected readonly System.IObservable<T> source;
		public Wrapper(System.IObservable<T> source) { this.source = source; }
		public IDisposable Subscribe(IObserver<T> observer) { return source.Subscribe(observer); }
	}

	public class ReactiveProperty<T> : Wrapper<T> {
		public ReactiveProperty() : base(new BehaviorSubject<T>(default(T))) { }
		/// <summary>
		/// Every set publishes the value, even one equal to the current value; UniRx's
		/// ReactiveProperty skips equal values unless forced.
		/// </summary>
		public T Value { get { return ((BehaviorSubject<T>)source).Value; } set { ((BehaviorSubject<T>)source).OnNext(value); } }
	}

	public static class Observable {
		static IObservable<T> wrap<T>(System.IObservable<T> source) { return new Wrapper<T>(source); }

		public static IObservable<T> Return<T>(T value) { return wrap(Rx.Return(value)); }
		public static IObservable<T> Throw<T>(Exception error) { return wrap(Rx.Throw<T>(error)); }
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return wrap(Rx.Do(source, onNext)); }
		public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) { return wrap(Rx.SelectMany<T, R>(source, selector)); }
		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) { return wrap(Rx.Select(source, _ => Unit.Default)); }
		/// One Unit once every source has completed.
		public static IObservable<Unit> WhenAll(IEnumerable<IObservable<Unit>> sources) { return wrap(Rx.Select(Rx.ToList(Rx.Merge<Unit>(sources)), _ => Unit.Default)); }
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return ObservableExtensions.Subscribe(source, onNext); }
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return ObservableExtensions.Subscribe(source, onNext, onError); }

		/// Ends the subscription when the component's object is destroyed.
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable {
			component.gameObject.destroyed += disposable.Dispose;
			return disposable;
		}

		public static IObservable<Unit> OnClickAsObservable(this Button button) {
			var clicks = new Subject<Unit>();
			// The listener stays on the button for good and disposing only ends the subscription,
			// whereas UniRx removes the listener when the subscription is disposed.
			button.onClick.AddListener(() => clicks.OnNext(Unit.Default));
			return wrap(clicks);
		}

		/// The current value at once, then the value at each frame where it changed.
		public static IObservable<R> ObserveEveryValueChanged<T, R>(this T source, Func<T, R> property) {
			var frames = Rx.StartWith(Rx.FromEvent(h => Engine.everyFrame += h, h => Engine.everyFrame -= h), System.Reactive.Unit.Default);
			return wrap(Rx.DistinctUntilChanged(Rx.Select(frames, _ => property(source))));
		}
	}
}
