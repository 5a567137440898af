/*
 * Edits one probe through the base class's original and current model pair. SetCurrentProbe must
 * run first to load the model being edited. Property setters write into CurrentModel through
 * UpdateModelProperty, and SaveChanges validates the fields and then adds the probe or updates it
 * through ProbesManager. UndoChanges rolls back to the original model, and CanClose asks for
 * confirmation when changes are pending or any field is invalid.
 */
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Core.Services;
using GarroDex.Presentation.DataModels.Probe;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Services;
using System;
using Serilog;
using System.Threading.Tasks;
using Log = Serilog.Log;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.ViewModels.Probe
{
    public class ProbeViewModel : ProbeBaseViewModel<ProbeModel>, IHelpContext
    {
        #region Private Members

        private readonly ILogger _logger;

        #endregion

        #region Constructor

        public ProbeViewModel(IPromptManager promptManager, IValidationManager validationManager, IDeviceManager deviceManager,
                              IViewModelsFactory viewModelFactory, IFileManager fileManager, IProbesManager probesManager) :
                              base(promptManager, validationManager, deviceManager, viewModelFactory, fileManager, probesManager)
        {
            _logger = Log.ForContext<ProbeViewModel>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Pairs with Seat, which returns null for ProbeSeat.None or any value other than Front and
        /// Top.
        /// </summary>
        public bool ShowSeat => CurrentModel.Seat != ProbeSeat.None;

        public string Seat
        {
            get
            {
                switch (CurrentModel.Seat)
                {
                    case ProbeSeat.Front:
                        return Resources.LabelProbeSeatFront;
                    case ProbeSeat.Top:
                        return Resources.LabelProbeSeatTop;
                    default:
                        return null;
                }
            }
        }

        public double ProbeDiameter
        {
            get
            {
                return CurrentModel.ProbeDiameter;
            }

            set
            {
                // UpdateModelProperty reports whether the value was applied. Only then is
                // ProbeBaseModel notified, so views bound to the whole model refresh as well.
                if (UpdateModelProperty(OriginalModel.ProbeDiameter, CurrentModel.ProbeDiameter, value,
                        newValue => { CurrentModel.ProbeDiameter = newValue; },
                        nameof(ProbeDiameter)))
                {
                    NotifyOfPropertyChange(() => ProbeBaseModel);
                }
            }
        }

        public bool IsHardProbe => CurrentModel.Type == ProbeType.HardProbe;

        public override bool IsEditable => CurrentModel.IsEditable;

        #endregion

        #region Public Methods

        #region ISaveViewModel

        /// <summary>
        /// Validation runs before the pending-changes check, so invalid fields are reported even
        /// when nothing has changed.
        /// </summary>
        public async Task SaveChanges()
        {
            if (!ValidationManager.IsViewModelValid(this))
            {
                _logger.Error("Unable to save changes because of invalid fields.");
                PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_ValidationError, PromptCategory.Error, PromptInputType.Ok, true));
                return;
            }

            if (!HasPendingChanges) return;

            // A new probe is added and an existing probe is updated. Both branches commit the
            // changes, raise the matching event and show a success prompt only when the manager
            // returns true.
            if (IsModelNew)
            {
                try
                {
                    var addStatus = await ProbesManager.AddNewProbe(CurrentModel);
                    if (addStatus)
                    {
                        // Committing first makes the original model match the saved one, so
                        // HasPendingChanges no longer holds for the saved values.
                        UpdateModelChanges();
                        OnNewProbeAdded(CurrentModel.ProbeId, CurrentModel.OriginalName);
                        PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbNewSave_Success, PromptCategory.Success));
                        return;
                    }
                    else
                    {
                        // A false status leaves the edits pending, so the user can retry or undo
                        // them.
                        _logger.Error("The probe was not saved.");
                        PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_Unsuccess, PromptCategory.Error, PromptInputType.Ok, true));
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error creating probe");
                    PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                }
            }
            else
            {
                try
                {
                    var updateStatus = await ProbesManager.UpdateProbe(CurrentModel);
                    if (updateStatus)
                    {
                        UpdateModelChanges();
                        OnProbeEdited(CurrentModel.ProbeId, CurrentModel.OriginalName);
                        PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_Success, PromptCategory.Success));
                        return;
                    }
                    else
                    {
                        _logger.Error("The probe was not saved.");
                        PromptManager.ShowPrompt(new Prompt(Resources.MessageBox_ProbEditSave_Unsuccess, PromptCategory.Error, PromptInputType.Ok, true));
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error updating probe");
                    PromptManager.ShowPrompt(new Prompt(ex.Message, PromptCategory.Error));
                }
            }
        }

        public void UndoChanges()
        {
            UndoModelChanges();
        }

        /// <summary>
        /// Calls the callback with True if dialog can be closed
        /// otherwise calls the callback with False
        /// </summary>        
        public override async void CanClose(Action<bool> callBackHandler)
        {
            // Starts as true, so pending changes always lead to the confirmation prompt. Only when
            // nothing is pending does validation decide: a valid model closes at once, and an
            // invalid one prompts.
            var hasErrors = true;

            if (!HasPendingChanges)
            {
                hasErrors = !ValidationManager.IsViewModelValid(this);
            }

            if (hasErrors)
            {
                var result = await PromptManager.ShowPromptAsync(new Prompt(Resources.MessageBox_ProbEditCancel_ConfirmMessage, PromptCategory.Information, PromptInputType.YesNo, true));
                // Closing goes ahead only on Yes, and an answer of No keeps the editor open.
                callBackHandler(result == PromptResult.Yes);
            }
            else
            {
                callBackHandler(true);
            }
        }

        #endregion ISaveViewModel

        #region ISelectableViewModel

        public override async Task<bool> SetCurrentProbe(ProbeBaseModel probeModel, string deviceSerialNumber)
        {
            // A ProbeBaseModel of any other type returns false and leaves DeviceSerialNumber and
            // the models unchanged.
            if (!(probeModel is ProbeModel currentProbe)) return false;

            DeviceSerialNumber = deviceSerialNumber;
            SetOriginalModel(currentProbe);
            return true;
        }

        #endregion ISelectableViewModel
        #region IHelpContext
        public string HelpTopic
        {
            get
            {
                return "Probes";
            }
        }
        #endregion
        #endregion
    }
}
