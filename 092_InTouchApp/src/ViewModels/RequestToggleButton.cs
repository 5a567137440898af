/*
 * Drives a toggle whose state lives outside the view. Whenever the service stream emits, the
 * current state is read through initialize 500 ms later, off the UI thread. The toggle is enabled
 * only once a state is known and the service is up. Each executed command reads the switch's
 * IsChecked and runs onCheck or onUncheck, one at a time. When an effect throws, a value derived
 * from Property is written back on the UI dispatcher.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using VELNONOR.Presentation.Controls;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Translation.Streams;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace InTouch.App.ViewModels;

public class RequestToggleButton
{
	public RequestToggleButton(IFlow flow, IObservable<bool> serviceUp, string resourceName, Action onCheck, Action onUncheck, Func<bool> initialize, bool isVisible, CompositeDisposable disposer)
	{
		// Retry resubscribes after initialize throws, so a failed read does not end the property.
		Property = Observable
			.Select(Observable.Delay(serviceUp
					.ObserveOn(Scheduler.Default), TimeSpan.FromMilliseconds(500)),
				_ => (bool?) initialize())
			.Retry()
			.ToReactiveProperty<bool?>(disposer);

		// Property is null until the first read, so the toggle starts disabled; after that,
		// Enabled follows serviceUp.
		Enabled = Property.SwitchSelect(value => value == null ? Observable.Return(false) : serviceUp)
			.ToReactiveProperty(disposer);

		ChangedCommand = Enabled.ToReactiveCommand();

		// The command parameter must be a ToggleSwitch or the cast throws. ConcatSelect finishes
		// each effect before the next one starts.
		Observable.Select(Observable
					.Select(Observable
						.Scan(Observable
								.ObserveOn(Observable.Select(ChangedCommand,
						cmd => ((ToggleSwitch) cmd).IsChecked), Scheduler.Default), (
							prev: 0,
							cur: (bool?) null), (prev, cur) => (prev.prev + 1, cur))
						.Where(scan => scan.Item1 > 0),
					scan => scan.Item2),
				isChecked => (isChecked, effect: isChecked!.Value ? onCheck : onUncheck))
			.ConcatSelect(onChanged =>
				Observable
					.Select(Observable
						.Do(Observable.Return(onChanged.effect), action => action()),
						_ => (onChanged.isChecked, changeResult: true))
					.Catch<(bool? isChecked, bool changeResult), Exception>(_ =>
						Observable
							.Select(Property,
								isChecked => (isChecked, changeResult: false))
							.Take(1)))
			.ObserveOnUIDispatcher()
			.Subscribe(changeResult =>
			{
				var (isChecked, changed) = changeResult;

				// On failure, isChecked holds Property's current value; its negation is written
				// back, and null stays null.
				if (!changed) Property.Value = !isChecked ?? null;
			});

		Property.Subscribe(_ => { });

		Label = flow.Bind(translations => translations.ResourceOrDefault(resourceName), disposer);
		OnLabel = flow.Bind(translations => translations.ResourceOrDefault("ToggleButtonOn"), disposer);
		OffLabel = flow.Bind(translations => translations.ResourceOrDefault("ToggleButtonOff"), disposer);

		IsVisible = new ReactiveProperty<bool>(isVisible);
	}

	public ReactiveProperty<string> OnLabel { get; }
	public ReactiveProperty<string> OffLabel { get; }
	public ReactiveProperty<string> Label { get; }
	public ReactiveProperty<bool?> Property { get; }
	public ReactiveProperty<bool> Enabled { get; }
	public ReactiveProperty<bool> IsVisible { get; }
	public ReactiveCommand ChangedCommand { get; }
}
