/*
 * Shows the outcome of a circle fit over captured points and lets the user save, restart, return
 * to the overview or cancel. SetData stores the points, angles and compensation point and resets
 * the status to None. The next activation then runs Solve, which compares each of three errors
 * with DeviceAccuracy and sets the status to Success, Failed or Invalid. Save builds a
 * CompensationDto from the solved circle and errors, applies it, then persists it through the
 * application service, and closes the screen only if both calls succeed. The Can* guards are
 * computed from the status, so Solve raises their change notifications itself.
 */
using static GarroDex.Presentation.EightAxis.CircleSolver;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.EightAxis
{
	public class CompensationResultsViewModel : Screen
	{
		private readonly IBusyIndicatorService _busyIndicatorService;
		private readonly IEightAxisApplicationService _eightAxisApplicationService;
		private readonly IPromptManager _promptManager;

		private CompensationStatus _compensationStatus;
		/// <summary>
		/// Latest solver output; _circle is copied from it only when the fit succeeds, and Save
		/// reads that copy.
		/// </summary>
		private CircleSolverResult _result;

		private bool _isVerticalErrorWithinSpec;
		private double _verticalError;

		private bool _isRadialErrorWithinSpec;
		private double _radialError;

		private bool _isTangentialErrorWithinSpec;
		private double _tangentialError;

		private Circle _circle;

		private bool _isCompensationResultCalculated;

		private Vector3D[] _points;
		private double[] _angles;
		private Vector3D _compensationPoint;

		public CompensationResultsViewModel(IBusyIndicatorService busyIndicatorService,
			IEightAxisApplicationService eightAxisApplicationService,
			IPromptManager promptManager)
		{
			_busyIndicatorService = busyIndicatorService;
			_eightAxisApplicationService = eightAxisApplicationService;
			_promptManager = promptManager;
		}

		public CompensationStatus CompensationStatus
		{
			get => _compensationStatus;
			private set => Set(ref _compensationStatus, value);
		}

		public bool IsVerticalErrorWithinSpec
		{
			get => _isVerticalErrorWithinSpec;
			private set => Set(ref _isVerticalErrorWithinSpec, value);
		}

		public double VerticalError
		{
			get => _verticalError;
			private set => Set(ref _verticalError, value);
		}

		public bool IsRadialErrorWithinSpec
		{
			get => _isRadialErrorWithinSpec;
			private set => Set(ref _isRadialErrorWithinSpec, value);
		}

		public double RadialError
		{
			get => _radialError;
			private set => Set(ref _radialError, value);
		}

		public bool IsTangentialErrorWithinSpec
		{
			get => _isTangentialErrorWithinSpec;
			private set => Set(ref _isTangentialErrorWithinSpec, value);
		}

		public double TangentialError
		{
			get => _tangentialError;
			private set => Set(ref _tangentialError, value);
		}

		/// <summary>
		/// Upper bound for all three errors; at the default of 0, only errors of exactly 0 count as
		/// within spec.
		/// </summary>
		public double DeviceAccuracy { get; set; }

		public bool IsCompensationResultCalculated
		{
			get => _isCompensationResultCalculated;
			private set => Set(ref _isCompensationResultCalculated, value);
		}

		public void SetData(IEnumerable<Vector3D> points, IEnumerable<double> angles, Vector3D compensationPoint)
		{
			_points = points.ToArray();
			_angles = angles.ToArray();
			_compensationPoint = compensationPoint;

			// Returning to None makes the next OnActivate solve the new data, because OnActivate
			// solves only from None.
			CompensationStatus = CompensationStatus.None;
		}

		private void Solve()
		{
			CompensationStatus = CompensationStatus.Evaluating;

			// Works on the arrays stored by SetData, so SetData has to run before the first
			// activation.
			CircleSolverResult result = new CircleSolver().Solve(_points, _angles, _compensationPoint);

			_result = result;

			if (_result.Solved)
			{
				_circle = _result.Circle;

				VerticalError = _result.VerticalError;
				// A NaN error compares false against any DeviceAccuracy, so it is reported as out
				// of spec.
				IsVerticalErrorWithinSpec = VerticalError <= DeviceAccuracy;

				RadialError = _result.RadialError;
				IsRadialErrorWithinSpec = RadialError <= DeviceAccuracy;

				TangentialError = _result.TangencialError;
				IsTangentialErrorWithinSpec = TangentialError <= DeviceAccuracy;

				// With DeviceAccuracy 0.05, radial 0.03 and tangential 0.04 pass, but vertical
				// 0.07 fails, which gives Failed.
				CompensationStatus = IsVerticalErrorWithinSpec && IsRadialErrorWithinSpec && IsTangentialErrorWithinSpec
					? CompensationStatus.Success
					: CompensationStatus.Failed;
			}
			else
			{
				// Without a fit, the errors are shown as NaN and the status becomes Invalid, which
				// keeps CanSave false.
				VerticalError = double.NaN;
				IsVerticalErrorWithinSpec = false;

				RadialError = double.NaN;
				IsRadialErrorWithinSpec = false;

				TangentialError = double.NaN;
				IsTangentialErrorWithinSpec = false;

				CompensationStatus = CompensationStatus.Invalid;
			}

			IsCompensationResultCalculated = true;

			// Set only notifies CompensationStatus itself, so the derived guards are refreshed
			// here after the final status is known.
			NotifyOfPropertyChange(nameof(CanSave));
			NotifyOfPropertyChange(nameof(CanRestart));
			NotifyOfPropertyChange(nameof(CanReturnToOverview));
			NotifyOfPropertyChange(nameof(CanCancel));
		}

		public bool CanReturnToOverview => CompensationStatus != CompensationStatus.Evaluating;

		public void ReturnToOverview()
		{
			((CompensationWizardViewModel)Parent).ReturnToOverview();
		}

		public bool CanRestart => CompensationStatus != CompensationStatus.Evaluating;

		public void Restart()
		{
			((CompensationWizardViewModel)Parent).Restart();
		}

		/// <summary>
		/// Both Failed and Success have a solved circle, so an out-of-spec result can still be
		/// saved.
		/// </summary>
		public bool CanSave => CompensationStatus == CompensationStatus.Failed || CompensationStatus == CompensationStatus.Success;

		public async Task Save()
		{
			// The indicator is disposed when the block exits, including on the early return after
			// an error.
			using (BusyIndicatorService())
			{
				try
				{
					CompensationDto compensation = new CompensationDto(0, true, DateTime.UtcNow, _circle.Center, _circle.Normal,
						_verticalError, _radialError, _tangentialError);

					// The compensation is applied before it is saved; if applying throws, the save
					// is skipped.
					await _eightAxisApplicationService.SetCompensationAsync(compensation);
					await _eightAxisApplicationService.SaveCompensationAsync(compensation);
				}
				catch (Exception exception)
				{
					// On failure the prompt is shown and the screen stays open, so the user can
					// retry or leave.
					ShowError(exception.Message);

					return;
				}
			}

			TryClose();
		}

		public bool CanCancel => CompensationStatus != CompensationStatus.Evaluating;

		public void Cancel()
		{
			TryClose();
		}

		protected override void OnActivate()
		{
			// Once a result exists, re-activating the screen keeps it until SetData supplies new
			// data.
			if (CompensationStatus != CompensationStatus.None)
			{
				return; // only the first time
			}

			Solve();
		}

		private void ShowError(string message)
		{
			_promptManager.ShowPrompt(new Prompt(message, PromptCategory.Error, PromptInputType.Ok, true));
		}

		/// <summary>
		/// Each call returns a new indicator, which callers hold in a using block for the duration
		/// of the work.
		/// </summary>
		private BusyIndicator BusyIndicatorService()
		{
			return new BusyIndicator(_busyIndicatorService);
		}
	}
}
