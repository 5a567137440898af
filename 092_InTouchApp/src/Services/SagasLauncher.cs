/*
 * Declares a class whose constructor receives a collection of sagas as a dependency.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using Flow.Reactive.Sagas;

namespace InTouch.App.Services
{
    public class SagasLauncher
    {
        public SagasLauncher(IEnumerable<ISaga> sagas)
        {
        }
    }
}
