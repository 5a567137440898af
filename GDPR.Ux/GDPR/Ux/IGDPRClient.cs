using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace GDPR.Ux
{
    public interface IGDPRClient : IDisposable
    {
        /// <summary>
        /// Asks the current user for consent for the payload's apps and stores the answer.
        /// <paramref name="show"/> presents the control, <paramref name="closed"/> is called with the answer;
        /// true when an answer was submitted, false when the request was cancelled.
        /// </summary>
        Task<bool> Edit(GDPRUcxPayload payload, Action<UserControl, CancellationTokenSource> show, Action<GDPRResult> closed, CancellationTokenSource tokenSource);

        /// <summary>
        /// The consent control with its submit and cancel commands, for a host that stores the answer itself;
        /// <paramref name="onFinish"/> is called with the submitted answer.
        /// </summary>
        Task<(UserControl control, ICommand submit, ICommand cancel)> GetEditControl(GDPRUcxPayload payload, Action<GDPRResult> onFinish);
    }
}
