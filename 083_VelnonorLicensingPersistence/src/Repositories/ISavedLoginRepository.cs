/*
 * Contract for storing SavedLoginSelection records, found or removed by a set of license products,
 * by a set of features, or by id; the query-based removals return a bool.
 */
using System;
using System.Collections.Generic;
using Velnonor.Licensing.Core.SavedLogin;
using Velnonor.Licensing.Models;

namespace Velnonor.Licensing.Persistence.Repositories
{
    public interface ISavedLoginRepository
    {
        IEnumerable<SavedLoginSelection> GetAll();

        SavedLoginSelection GetByQuery(IEnumerable<LicenseProduct> products);

        SavedLoginSelection GetByQuery(IEnumerable<LicenseFeature> features);

        void Save(SavedLoginSelection selection);

        bool RemoveByQuery(IEnumerable<LicenseProduct> products);

        bool RemoveByQuery(IEnumerable<LicenseFeature> features);

        void RemoveById(Guid id);

        void RemoveAll();
    }
}
