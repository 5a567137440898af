/*
 * Keeps a flat search index of licenses and their products that mirrors the license stream of the
 * real-time cache, and answers searches that take prefix hits first and then substring hits,
 * capped at five. Each index entry carries an action that uses the mediator to navigate to the
 * Licenses page and highlight the matching element. The constructor subscribes to the cache
 * immediately, so the index fills as soon as the cache publishes. Dispose ends that subscription.
 */
using System.Linq;
using System.Reactive.Disposables;
using DynamicData;
using DynamicData.Binding;
using Velnonor.Licensing.Communications;
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Core.Mediator;
using Velnonor.Licensing.Core.Mediator.Requests;
using Velnonor.Licensing.Core.RealtimeCache;
using Velnonor.Licensing.Service.Library.AppToServer;
using VELNONOR.Rx.Extensions;
using System;
using System.Collections.Generic;

namespace Velnonor.Licensing.BackgroundApp.Managers
{
    [Obsolete]
    internal sealed class SearchManager : ISearchManager, IDisposable
    {
        /// <summary>
        /// Upper bound on the number of entries Search returns.
        /// </summary>
        private const int _maxResults = 5;

        private LicensingAppToServerAPI.LicensingAppToServerAPIClient? _client;
        private readonly CompositeDisposable _disposables = new();

        private readonly IMediator _mediator;
        private IRealTimeCache _cache;

        private object _indexLock = new object();
        private SourceList<SearchIndexElement> _Licenses = new SourceList<SearchIndexElement>();

        public IObservableCollection<SearchIndexElement> AllLicenses { get; set; } 

        public SearchManager(IRealTimeCache cache, IMediator mediator)
        {
            _client = ClientFactory.CreateUiClient();

            _mediator = mediator;

            _cache = cache;
            AllLicenses = new ObservableCollectionExtended<SearchIndexElement>();
            ConnectToRealTimeCache();
        }

        /// <summary>
        /// Each change set is handled in a fixed order, adds first, then removes, then updates. An
        /// update is applied as removing the old entries and adding the new ones.
        /// </summary>
        public void ConnectToRealTimeCache()
        {
            _cache.Licenses.Connect().Subscribe(changes =>
            {
                // iterate over added licenses
                if (changes.Adds > 0)
                {
                    var addedLicenses = changes.Where(ch => ch.Reason == ChangeReason.Add).ToList();

                    foreach (var licenseModel in addedLicenses)
                    {
                        AddNewItem(licenseModel.Current);
                    }
                }

                if (changes.Removes > 0)
                {
                    var removedLicenses = changes.Where(ch => ch.Reason == ChangeReason.Remove).ToList();

                    // iterate over removed licenses
                    foreach (var removedLicense in removedLicenses)
                    {
                        RemoveItem(removedLicense.Current);
                    }
                }

                if (changes.Updates > 0)
                {
                    var updatedLicenses = changes.Where(ch => ch.Reason == ChangeReason.Update).ToList();

                    foreach (var updatedLicense in updatedLicenses)
                    {
                        // Without a previous value, the update only adds the new entries.
                        if (updatedLicense.Previous.HasValue)
                        {
                            RemoveItem(updatedLicense.Previous.Value);
                        }

                        AddNewItem(updatedLicense.Current);
                    }
                }
            }).AddToDisposables(_disposables);
        }

        /// <summary>
        /// One license yields several index entries, the license itself plus one per product, and
        /// all of them are added together.
        /// </summary>
        void AddNewItem(LicenseModel model)
        {
            var newItems = TransformToSearchIndexElement(model);
            AllLicenses.Add(newItems);
            ApplySort();
        }

        /// <summary>
        /// The entries to remove are rebuilt from the model rather than looked up, so removal
        /// relies on how SearchIndexElement compares for equality.
        /// </summary>
        void RemoveItem(LicenseModel model)
        {
            var oldItems = TransformToSearchIndexElement(model);
            AllLicenses.Remove(oldItems);
            ApplySort();
        }

        void ApplySort()
        {
            AllLicenses.OrderBy(l => l.Name);
        }

        /// <summary>
        /// The license entry comes first and its products follow in their original order. For
        /// example, a license with two products yields three entries.
        /// </summary>
        IEnumerable<SearchIndexElement> TransformToSearchIndexElement(LicenseModel model)
        {
            var retval = new List<SearchIndexElement>
            {
                TransformLicenseToSearchIndexElement(model)
            };
            retval.AddRange(model.Products.Select(prod => TransformProductToSearchIndexElement(prod)));
            return retval;
        }
        /// <summary>
        /// License entries are searchable by license id, and selecting one highlights that id on
        /// the Licenses page.
        /// </summary>
        SearchIndexElement TransformLicenseToSearchIndexElement(LicenseModel model)
        {
            return new SearchIndexElement()
            {
                Name = model.Id,
                IndexType = IndexType.License,
                Action = () =>
                {
                    _mediator.Send(new NavigationRequest()
                    {
                        Page = AppPage.Licenses
                    });
                    _mediator.Send(new HighlightRequest
                    {
                        ElementToHighlight = model.Id,
                        HighlightMethod = HighlightMethod.BlinkAndFade,
                        ScrollToElement = true
                    });
                }
            };
        }
        /// <summary>
        /// Product entries are searchable and highlighted by product name, not id. Two products
        /// with the same name therefore give entries with the same name.
        /// </summary>
        SearchIndexElement TransformProductToSearchIndexElement(LicenseProductModel model)
        {
            return new SearchIndexElement()
            {
                Name = model.Name,
                IndexType = IndexType.Product,
                Action = () =>
                {
                    _mediator.Send(new NavigationRequest()
                    {
                        Page = AppPage.Licenses
                    });
                    _mediator.Send(new HighlightRequest
                    {
                        ElementToHighlight = model.Name,
                        HighlightMethod = HighlightMethod.BlinkAndFade,
                        ScrollToElement = true
                    });
                }
            };
        }

        /// <summary>
        /// Prefix matches come first. Only when there are fewer than five are substring matches
        /// appended, and Union drops those already found. For example, with the term "ab" and the
        /// names Abc, Abd and Xab: Abc and Abd match the prefix, so Xab is added after them. Both
        /// checks ignore case with invariant-culture rules.
        /// </summary>
        public IEnumerable<SearchIndexElement> Search(string? term)
        {
            IEnumerable<SearchIndexElement> searchResult;
            lock (_indexLock)
            {
                //Search by prefix:
                searchResult = AllLicenses.Where(x => x.Name.StartsWith(term, StringComparison.InvariantCultureIgnoreCase));
                //Get rest of hits to fill results (with searching only within the term):
                if (searchResult.Count() < _maxResults)
                {
                    searchResult = searchResult.Union(AllLicenses.Where(x => x.Name.Contains(term, StringComparison.InvariantCultureIgnoreCase)));
                }
                return searchResult.Take(_maxResults);
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
