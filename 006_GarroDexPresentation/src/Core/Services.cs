using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GarroDex.Presentation.Core.Services
{
    public interface IValidationManager
    {
        bool IsViewModelValid(object viewModel);
    }

    /// <summary>
    /// A view model is valid when it reports no errors, through INotifyDataErrorInfo or, for each
    /// of its public properties, IDataErrorInfo.
    /// </summary>
    public class ValidationManager : IValidationManager
    {
        public bool IsViewModelValid(object viewModel)
        {
            if (viewModel is INotifyDataErrorInfo notifyDataErrorInfo && notifyDataErrorInfo.HasErrors)
            {
                return false;
            }

            if (viewModel is IDataErrorInfo dataErrorInfo)
            {
                return string.IsNullOrEmpty(dataErrorInfo.Error) &&
                       viewModel.GetType().GetProperties()
                           .Where(x => x.GetIndexParameters().Length == 0)
                           .All(x => string.IsNullOrEmpty(dataErrorInfo[x.Name]));
            }

            return true;
        }
    }

    /// <summary>
    /// A screen that names the help topic for itself.
    /// </summary>
    public interface IHelpContext
    {
        string HelpTopic { get; }
    }

    public interface IHelpManager
    {
        bool Contains(string topic);

        void ShowHelp(string topic);
    }

    public interface IHelpContextManager
    {
        void Add(IHelpContext helpContext);

        void Remove(IHelpContext helpContext);

        void ShowHelp();
    }

    /// <summary>
    /// Keeps the screens that give help topics, the latest last; help opens at the topic of the
    /// latest one the help system has, else at the default topic.
    /// </summary>
    public class HelpContextManager : IHelpContextManager
    {
        private readonly IHelpManager _helpManager;
        private readonly string _defaultTopic;
        private readonly List<IHelpContext> _contexts = new List<IHelpContext>();

        public HelpContextManager(IHelpManager helpManager, string defaultTopic)
        {
            _helpManager = helpManager ?? throw new ArgumentNullException(nameof(helpManager));
            _defaultTopic = defaultTopic;
        }

        public void Add(IHelpContext helpContext)
        {
            lock (_contexts)
            {
                _contexts.Add(helpContext);
            }
        }

        public void Remove(IHelpContext helpContext)
        {
            lock (_contexts)
            {
                _contexts.Remove(helpContext);
            }
        }

        public void ShowHelp()
        {
            string topic;
            lock (_contexts)
            {
                topic = Enumerable.Reverse(_contexts).Select(x => x.HelpTopic).FirstOrDefault(x => x != null && _helpManager.Contains(x));
            }

            _helpManager.ShowHelp(topic ?? _defaultTopic);
        }
    }
}
