/*
 * Guides the user through rotating the external axis while recording positions, then passes
 * control to the wizard for solving. Activation turns transformation off and external axis updates
 * on. StartCollectingData then resets all state, builds 30° sections (12 for a full circle, 6 for
 * a half) and subscribes to PositionUpdated. Each button-2 update captures a point when the swept
 * angle lies in the current or next section; re-entering the first section counts a rotation, and
 * the direction flips halfway through. Button 1, once all rotations are done, stores the position
 * as the compensation point and calls the wizard's Solve. Every exit path goes through
 * TryDeactivate, which unsubscribes and restores the axis settings.
 */
using GarroDex.Presentation.Services;
using OxyPlot.Series;
using Caliburn.Micro;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using PresentationResources = GarroDex.Presentation.Properties.Resources;
using GarroDex.Presentation.Behaviors;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.EightAxis
{
	public sealed class CompensationViewModel : Screen
	{
		private readonly IEightAxisApplicationService _eightAxisApplicationService;
		private readonly IPromptManager _promptManager;
		private readonly IBusyIndicatorService _busyIndicatorService;

		private int _numberOfPoints;
		private readonly List<Vector3D> _points;
		private readonly List<double> _angles;

		private bool _isHalfRotation;
		private CaptureSound _captureSound;
		private int _rotations;

		private string _sectionImage;
		private string _errorMessage;
		private double _angle;
		private readonly List<string> _counterclockwiseAnimationImages;
		private readonly List<string> _clockwiseAnimationImages;

		private string _guidanceText;
		private string _buttonClickImage;
		private int _totalRotations;

		/// <summary>
		/// Stays null until the axis has moved at least 2° from _startAngle; it is then true if
		/// that movement was counterclockwise.
		/// </summary>
		private bool? _startedCounterclockwise;
		/// <summary>
		/// Reference angle for the current rotation's swept angle; it is reset each time a rotation
		/// completes.
		/// </summary>
		private double? _startAngle;

		/// <summary>
		/// Defaults only; StartCollectingData recomputes both from IsHalfRotation.
		/// </summary>
		private int _sectionsCount = 12;
		private double _sectionAngle = 30;
		private readonly LinkedList<Section> _sections = new LinkedList<Section>();
		private LinkedListNode<Section> _currentSection;

		public CompensationViewModel(IEightAxisApplicationService eightAxisApplicationService, IPromptManager promptManager, IBusyIndicatorService busyIndicatorService)
		{
			_eightAxisApplicationService = eightAxisApplicationService;
			_promptManager = promptManager;
			_busyIndicatorService = busyIndicatorService;
			_points = new List<Vector3D>();
			_angles = new List<double>();
			_counterclockwiseAnimationImages = new List<string>();
			_clockwiseAnimationImages = new List<string>();
		}

		public int NumberOfPoints
		{
			get => _numberOfPoints;
			private set => Set(ref _numberOfPoints, value);
		}

		public bool IsHalfRotation
		{
			get => _isHalfRotation;
			set => Set(ref _isHalfRotation, value);
		}

		public int Rotations
		{
			get => _rotations;
			set => Set(ref _rotations, value);
		}
		public int TotalRotations
		{
			get => _totalRotations;
			set => Set(ref _totalRotations, value);
		}

		public string ButtonClickImage
		{
			get => _buttonClickImage;
			set => Set(ref _buttonClickImage, value);
		}

		public string SectionImage
		{
			get => _sectionImage;
			set => Set(ref _sectionImage, value);
		}

		public string GuidanceText
		{
			get => _guidanceText;
			set => Set(ref _guidanceText, value);
		}

		/// <summary>
		/// Each read copies the list into a new array, so callers cannot change the collected data.
		/// </summary>
		public Vector3D[] Points => _points.ToArray();

		public double[] Angles => _angles.ToArray();

		public double Angle
		{
			get => _angle;
			set => Set(ref _angle, value);
		}

		public string ErrorMessage
		{
			get => _errorMessage;
			set => Set(ref _errorMessage, value);
		}

		public Vector3D CompensationPoint { get; private set; }

		/// <summary>
		/// Exits through TryDeactivate so the axis settings are restored before the wizard switches
		/// screens.
		/// </summary>
		public async Task ReturnToOverview()
		{
			await TryDeactivate(() =>
			{
				((CompensationWizardViewModel)Parent).ReturnToOverview();
			});
		}

		/// <summary>
		/// Unsubscribing first keeps the handler from being attached twice.
		/// </summary>
		public void Restart()
		{
			StopCollectingData();
			StartCollectingData();
		}

		public async Task Cancel()
		{
			await TryDeactivate(() =>
			{
				TryClose();
			});
		}

		protected override async void OnActivate()
		{
			ArmButtonsBehavior.Disable();

			using (BusyIndicatorService())
			{
				try
				{
					await _eightAxisApplicationService.EnableTransformationAsync(false);
					await _eightAxisApplicationService.EnableExternalAxisUpdatesAsync(true);

					StartCollectingData();
				}
				catch (Exception exception)
				{
					// The error is shown and logged, then the screen leaves through
					// ReturnToOverview, which undoes the settings changed here.
					ShowError(String.Format(PresentationResources.EightAxisCompensationInitializationError, "8-Axis"));

					Log.ForContext<CompensationViewModel>()
						.Error(exception, "Failed to initialize 8-Axis for compensation.");

					await ReturnToOverview();
				}
			}
		}

		private async Task TryDeactivate(Action deactivate)
		{
			// Each restore step has its own try, so one failing call still lets the other run and
			// deactivate be called.
			ArmButtonsBehavior.Enable();

			using (BusyIndicatorService())
			{
				StopCollectingData();

				try
				{
					await _eightAxisApplicationService.EnableExternalAxisUpdatesAsync(false);
				}
				catch (Exception exception)
				{
					Log.ForContext<CompensationViewModel>()
						.Warning(exception, "Failed to disable 8-Axis updates");
				}

				try
				{
					await _eightAxisApplicationService.EnableTransformationAsync(true);
				}
				catch (Exception exception)
				{
					Log.ForContext<CompensationViewModel>()
						.Warning(exception, "Failed to enable 8-Axis transformation");
				}

				deactivate();
			}
		}

		private void StartCollectingData()
		{
			NumberOfPoints = 0;
			Rotations = 0;
			// A full circle needs 4 rotations, 2 in each direction; a half circle needs 2, 1 in
			// each direction.
			TotalRotations = IsHalfRotation ? 2 : 4;
			SectionImage = IsHalfRotation ? "Arc01" : "Circle01";
			Angle = 0;
			GuidanceText = PresentationResources.EightAxisCompensationStartCompensationGuidanceMessage;
			ErrorMessage = string.Empty;
			ButtonClickImage = "FrontButtonClick";

			_startedCounterclockwise = null;
			_startAngle = null;

			_points.Clear();
			_angles.Clear();
			_sections.Clear();

			_sectionsCount = IsHalfRotation ? 6 : 12;
			// Both modes give 30° sections: 180/6 and 360/12.
			_sectionAngle = IsHalfRotation ? 180.0 / _sectionsCount : 360.0 / _sectionsCount;

			_counterclockwiseAnimationImages.Clear();
			_clockwiseAnimationImages.Clear();

			// Image names are numbered from 1, matching Section.Index.
			for (int i = 1; i <= _sectionsCount; i++)
			{
				_counterclockwiseAnimationImages.Add($"{(IsHalfRotation ? "Half" : "Full")}RotationCounterclockwise{i}");
				_clockwiseAnimationImages.Add($"{(IsHalfRotation ? "Half" : "Full")}RotationClockwise{i}");
			}

			// With full rotation the sections are [0,30], [30,60] … [330,360]; neighbours share
			// their boundaries.
			for (int i = 0; i < _sectionsCount; i++)
			{
				var section = new Section()
				{
					Index = i + 1,
					MinAngle = i * _sectionAngle,
					MaxAngle = i * _sectionAngle + _sectionAngle
				};

				_sections.AddLast(section);
			}

			// A fresh player is created per start because StopCollectingData disposes the previous
			// one.
			_captureSound = new CaptureSound();

			_eightAxisApplicationService.PositionUpdated += OnGarroDexUpdate;
		}

		private void StopCollectingData()
		{
			_eightAxisApplicationService.PositionUpdated -= OnGarroDexUpdate;

			_captureSound?.Dispose();
			_captureSound = null;
		}


		private async void OnGarroDexUpdate(object sender, PositionUpdateEventArgs e)
		{
			// Updates that arrive while the screen is inactive are ignored.
			if (!IsActive)
			{
				return;
			}

			double currentAngle = NormalizeAngle(e.ExternalAxisAngle);
			Angle = currentAngle;

			switch (e.Buttons)
			{
				case 1:
					{
						if (_rotations < TotalRotations)
						{
							ErrorMessage = PresentationResources.EightAxisCompensationNotEnoughRotationsErrorMessage;
						}
						else
						{
							CompensationPoint = new Vector3D(e.X, e.Y, e.Z);

							await TryDeactivate(() =>
							{
								((CompensationWizardViewModel)Parent).Solve();
							});
						}

						break;
					}

				case 2:
					{
						if (!_startedCounterclockwise.HasValue)
						{
							// The first button-2 update only records the start angle; no point is
							// captured yet.
							if (!_startAngle.HasValue)
							{
								_startAngle = currentAngle;

								break;
							}
							else
							{
								double counterclockwiseDelta = GetAngle(_startAngle.Value, currentAngle, true);
								// From a start of 10°, an angle of 15° gives a delta of 5
								// (counterclockwise), while 5° gives 355, also 5 away, which means
								// clockwise; moves under 2° are ignored.
								if (Math.Min(counterclockwiseDelta, 360.0 - counterclockwiseDelta) < 2)
								{
									break;
								}

								_startedCounterclockwise = counterclockwiseDelta < 180.0;
							}
						}

						// Once all rotations are done, further captures are ignored until button 1
						// ends the run.
						if (_rotations >= TotalRotations)
						{
							break;
						}

						var point = new Vector3D(e.X, e.Y, e.Z);

						bool isFirstPoint = !_points.Any();
						if (isFirstPoint)
						{
							_currentSection = _sections.First;

							ButtonClickImage = null;

							SectionImage = _counterclockwiseAnimationImages[0];
						}

						// With a full rotation, rotations 0 and 1 use the starting direction and
						// rotations 2 and 3 the opposite one.
						bool useCounterclockwise = _rotations < (IsHalfRotation ? 1 : 2) ? _startedCounterclockwise.Value : !_startedCounterclockwise.Value;
						// Swept angle from _startAngle in the active direction, in the range 0 to
						// under 360.
						double currentSectionAngle = GetAngle(_startAngle.Value, currentAngle, useCounterclockwise);
						// After the last section, a full circle wraps to the first section. A half
						// circle stays on the last section until the swept angle reaches 180, then
						// wraps.
						var nextSection = _currentSection.Next ?? (IsHalfRotation
							? currentSectionAngle < _currentSection.Value.MaxAngle ? _currentSection : _sections.First
							: _sections.First);

						var sectionWithPointFound =
							(currentSectionAngle >= _currentSection.Value.MinAngle && currentSectionAngle <= _currentSection.Value.MaxAngle) ||
							(currentSectionAngle >= nextSection.Value.MinAngle && currentSectionAngle <= nextSection.Value.MaxAngle);

						// The first point is always taken; later ones must lie in range and be
						// more than 1 unit from the previous point.
						if (isFirstPoint || (sectionWithPointFound && point.DistanceToPoint(_points.Last()) > 1))
						{
							ErrorMessage = string.Empty;

							_points.Add(point);
							_angles.Add(currentAngle);

							_captureSound.Play();
						}
						else
						{
							// A point that is too close is dropped silently; only an out-of-range
							// angle shows the wrong-direction message.
							ErrorMessage = !sectionWithPointFound
								? PresentationResources.EightAxisCompensationWrongDirectionErrorMessage
								: string.Empty;
						}

						bool nextIsFirst = false;
						if ((currentSectionAngle >= nextSection.Value.MinAngle && currentSectionAngle <= nextSection.Value.MaxAngle)
							|| (IsHalfRotation && nextSection.Previous == null))
						{
							_currentSection = nextSection;
							nextIsFirst = _currentSection == _sections.First;

							if (nextIsFirst)
							{
								// Measuring the next rotation from here restarts the swept angle
								// near 0, inside the first section.
								_startAngle = currentAngle;
								Rotations++;
							}
						}

						// Halfway through (rotation 1 in both modes) shows the turnaround image;
						// the final count shows the end image and the back-button prompt.
						if (nextIsFirst && _rotations == TotalRotations / (IsHalfRotation ? 2 : 4))
						{
							SectionImage = IsHalfRotation ? "Arc09" : "Circle15";
						}
						else if (nextIsFirst && _rotations == TotalRotations)
						{
							SectionImage = IsHalfRotation ? _startedCounterclockwise.Value ? "Arc16" : "HalfRetationClockwiseRetract" : "Circle28";
							ButtonClickImage = "BackButtonClick";
							GuidanceText = PresentationResources.EightAxisCompensationEndCompensationGuidanceMessage;
							ErrorMessage = string.Empty;
						}
						else
						{
							SectionImage = useCounterclockwise
								? _counterclockwiseAnimationImages[_currentSection.Value.Index - 1]
								: _clockwiseAnimationImages[_currentSection.Value.Index - 1];
						}

						if (IsHalfRotation)
						{
							if (_rotations < 1)
							{
								GuidanceText = PresentationResources.EightAxisCompensationHalfRotationsInOneDirectionMessage;
							}
							else if (_rotations < 2)
							{
								GuidanceText = PresentationResources.EightAxisCompensationHalfRotationsInOpositeDirectionMessage;
							}
						}
						else
						{
							if (_rotations < 2)
							{
								GuidanceText = PresentationResources.EightAxisCompensationFullRotationsInOneDirectionMessage;
							}
							else if (_rotations < 4)
							{
								GuidanceText = PresentationResources.EightAxisCompensationFullRotationsInOpositeDirectionMessage;
							}
						}

						NumberOfPoints = _points.Count;

						break;
					}
			}
		}

		/// <summary>
		/// The C# remainder keeps the sign, so -30 becomes -30 and then 330; 370 becomes 10.
		/// </summary>
		private static double NormalizeAngle(double angle)
		{
			angle %= 360.0;

			return angle < 0.0 ? angle + 360.0 : angle;
		}

		/// <summary>
		/// Counterclockwise from 350 to 10 gives 360-350+10 = 20; clockwise from 10 to 350 also
		/// gives 20; equal angles give 0.
		/// </summary>
		private static double GetAngle(double startAngle, double angle, bool isCounterclockwise)
		{
			double deltaAngle = 0.0;

			if (isCounterclockwise)
			{
				if (angle > startAngle)
				{
					deltaAngle = angle - startAngle;
				}
				else if (angle < startAngle)
				{
					deltaAngle = 360.0 - startAngle + angle;
				}
			}
			else
			{
				if (angle > startAngle)
				{
					deltaAngle = 360.0 - angle + startAngle;
				}
				else if (angle < startAngle)
				{
					deltaAngle = startAngle - angle;
				}
			}

			return deltaAngle;
		}

		private void ShowError(string message)
		{
			_promptManager.ShowPrompt(new Prompt(message, PromptCategory.Error, PromptInputType.Ok, true));
		}

		private BusyIndicator BusyIndicatorService()
		{
			return new BusyIndicator(_busyIndicatorService);
		}

		/// <summary>
		/// Bounds are in degrees of swept angle, not raw axis angle; Index is 1-based and selects
		/// the animation image.
		/// </summary>
		private class Section
		{
			public double MinAngle { get; set; }
			public double MaxAngle { get; set; }
			public int Index { get; set; }
		}

		/// <summary>
		/// Limits the capture sound to one play per 100 ms, so fast captures do not stack sounds.
		/// </summary>
		private class CaptureSound : IDisposable
		{
			private SoundPlayer _soundPlayer;
			private Stopwatch _lastPlayedSound;
			private bool _disposed;

			public CaptureSound()
			{
				_soundPlayer = new SoundPlayer(PresentationResources.PointCaptured);
				_lastPlayedSound = new Stopwatch();
			}

			public void Play()
			{
				// The stopwatch is not running before the first play, so that play always sounds;
				// after that, a call 60 ms later is skipped and one 120 ms later plays.
				if (!_lastPlayedSound.IsRunning || _lastPlayedSound.ElapsedMilliseconds > 100)
				{
					_soundPlayer.Play();
					_lastPlayedSound.Restart();
				}
			}

			public void Dispose()
			{
				// A repeated Dispose does nothing, so StopCollectingData can be called more than
				// once.
				if (_disposed)
				{
					return;
				}

				_disposed = true;

				_lastPlayedSound.Stop();
				_lastPlayedSound = null;

				_soundPlayer.Dispose();
				_soundPlayer = null;
			}
		}
	}
}
