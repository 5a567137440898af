using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using Serilog;

namespace GarroDex.Presentation.EightAxis
{
    /// <summary>
    /// The 8-Axis compensation wizard: overview, then the capture of points while the axis turns,
    /// then the fitted circle and its errors. Each step is a child screen that calls back here;
    /// a step that closes itself closes the wizard.
    /// </summary>
    public class CompensationWizardViewModel : Conductor<IScreen>, IDialog
    {
        private readonly IViewModelsFactory _viewModelsFactory;
        private readonly IEightAxisApplicationService _eightAxisApplicationService;
        private readonly IPromptManager _promptManager;
        private CompensationOverviewViewModel _overview;

        public CompensationWizardViewModel(IViewModelsFactory viewModelsFactory,
            IEightAxisApplicationService eightAxisApplicationService, IPromptManager promptManager)
        {
            _viewModelsFactory = viewModelsFactory;
            _eightAxisApplicationService = eightAxisApplicationService;
            _promptManager = promptManager;
            DisplayName = Title;
        }

        public string Title => Constants.ProductName;

        public bool Disposed { get; private set; }

        /// <summary>
        /// Shows the overview; the capture can start only while a hard probe is the active probe.
        /// </summary>
        public async void ReturnToOverview()
        {
            _overview ??= _viewModelsFactory.GetInstance<CompensationOverviewViewModel>();
            ActivateItem(_overview);

            try
            {
                var probe = await _eightAxisApplicationService.GetActiveProbe();
                _overview.IsHardProbeActive = probe != null && probe.IsHardProbe && probe.IsProbeActive;
            }
            catch (Exception exception)
            {
                Log.ForContext<CompensationWizardViewModel>().Error(exception, "Failed to read the active probe.");
                _overview.IsHardProbeActive = false;
                _promptManager.ShowPrompt(new Prompt(exception.Message, PromptCategory.Error, PromptInputType.Ok, true));
            }
        }

        /// <summary>
        /// Starts a new capture with the rotation the overview holds.
        /// </summary>
        public void Start()
        {
            var compensation = _viewModelsFactory.GetInstance<CompensationViewModel>();
            compensation.IsHalfRotation = _overview?.IsHalfRotation ?? false;
            ActivateItem(compensation);
        }

        public void Restart()
        {
            Start();
        }

        /// <summary>
        /// Hands the captured points to the results screen, which fits the circle against the
        /// accuracy the axis is specified for.
        /// </summary>
        public async void Solve()
        {
            if (!(ActiveItem is CompensationViewModel compensation))
            {
                return;
            }

            var results = _viewModelsFactory.GetInstance<CompensationResultsViewModel>();
            try
            {
                results.DeviceAccuracy = await _eightAxisApplicationService.GetAccuracySpec();
            }
            catch (Exception exception)
            {
                Log.ForContext<CompensationWizardViewModel>().Error(exception, "Failed to read the 8-Axis accuracy.");
            }

            results.SetData(compensation.Points, compensation.Angles, compensation.CompensationPoint);
            ActivateItem(results);
        }

        public override void DeactivateItem(IScreen item, bool close)
        {
            base.DeactivateItem(item, close);
            if (close && ActiveItem == null)
            {
                Close();
            }
        }

        public void Close()
        {
            TryClose();
        }

        protected override void OnInitialize()
        {
            ReturnToOverview();
        }

        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
