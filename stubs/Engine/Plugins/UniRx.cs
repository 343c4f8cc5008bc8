// Stands in for the UniRx plug-in: ObservableWWW.PostWWW, Timeout, Subscribe(onNext, onError), AddTo.
// Callbacks run on the frame loop; an HTTP error status or the (real time) timeout calls onError.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
    public class WWWErrorException : Exception
    {
        public WWW WWW { get; }
        public WWWErrorException(WWW www) : base(www.error) { WWW = www; }
    }

    public static class ObservableWWW
    {
        public static IObservable<WWW> PostWWW(string url, WWWForm content) => new Source<WWW>(observer =>
        {
            var www = new WWW(url, content);
            www.completed = () =>
            {
                if (www.error != null) observer.OnError(new WWWErrorException(www));
                else { observer.OnNext(www); observer.OnCompleted(); }
            };
        });
    }

    public static class Observable
    {
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => new Source<T>(observer =>
        {
            IDisposable inner = source.Subscribe(observer);
            Task.Delay(dueTime).ContinueWith(_ => PlayerLoop.Post(() =>
            {
                inner.Dispose();
                observer.OnError(new TimeoutException());
            }));
        });
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            source.Subscribe(new Observer<T> { onNext = onNext, onError = onError });
    }

    public static class DisposableExtensions
    {
        // Disposed when the component's GameObject is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            GameObject go = component.gameObject;
            (go.disposables ??= new List<IDisposable>()).Add(disposable);
            return disposable;
        }
    }

    // A cold observable: each Subscribe starts the work, which reports to a relay that stops after
    // the first error or completion, or once the subscription is disposed.
    sealed class Source<T> : IObservable<T>
    {
        readonly Action<IObserver<T>> start;
        public Source(Action<IObserver<T>> start) { this.start = start; }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var relay = new Observer<T> { target = observer };
            start(relay);
            return relay;
        }
    }

    sealed class Observer<T> : IObserver<T>, IDisposable
    {
        public IObserver<T> target;
        public Action<T> onNext;
        public Action<Exception> onError;
        bool stopped;

        public void OnNext(T value)
        {
            if (stopped) return;
            if (target != null) target.OnNext(value); else onNext(value);
        }
        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            if (target != null) target.OnError(error); else onError(error);
        }
        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            target?.OnCompleted();
        }
        public void Dispose() => stopped = true;
    }
}
