/*
 * Stores saved login selections. Lookups load every row and match in memory, comparing the stored
 * feature or product query to the argument with SequenceEqual. Removals first find the row that
 * way, then remove it through ExecuteOperation.
 */
using Velnonor.Licensing.Core.SavedLogin;
using Velnonor.Licensing.Models;

using Microsoft.EntityFrameworkCore;

namespace Velnonor.Licensing.Persistence.Repositories;

internal class SavedLoginRepository : RepositoryBase, ISavedLoginRepository
{
    internal SavedLoginRepository(IDbContextFactory<LicensingContext> contextFactory)
        : base(contextFactory)
    {
    }

    public IEnumerable<SavedLoginSelection> GetAll()
    {
        var items = Array.Empty<SavedLoginSelection>() as IEnumerable<SavedLoginSelection>;

        ExecuteOperation(
            (context) =>
            {
                items = context.SavedLogins.ToList();
            });

        return items;
    }

    public SavedLoginSelection GetByQuery(IEnumerable<LicenseFeature> features)
    {
        // Rows without a query are skipped. SequenceEqual depends on order, so [A, B] does not
        // match a stored [B, A]. The first match is returned, or null if there is none.
        return GetAll()
            .Where((item) => item.LoginQuery != null && item.LoginQuery.LoginAllFeaturesQuery != null)
            .FirstOrDefault((item) => item.LoginQuery.LoginAllFeaturesQuery.SequenceEqual(features));
    }

    public SavedLoginSelection GetByQuery(IEnumerable<LicenseProduct> products)
    {
        return GetAll()
            .Where((item) => item.LoginQuery != null && item.LoginQuery.LoginAnyProductQuery != null)
            .FirstOrDefault((item) => item.LoginQuery.LoginAnyProductQuery.SequenceEqual(products));
    }

    public void Save(SavedLoginSelection selection)
    {
        ExecuteOperation(
            (context) =>
            {
                context.SavedLogins.Add(selection);
                context.SaveChanges();
            });
    }

    public bool RemoveByQuery(IEnumerable<LicenseProduct> products)
    {
        // Returns false when no stored query matches; otherwise returns whether the delete
        // operation succeeded.
        var item = GetByQuery(products);
        if (item == null)
        {
            return false;
        }

        return ExecuteOperation(
            (context) =>
            {
                context.SavedLogins.Remove(item);
                context.SaveChanges();
            });
    }

    public bool RemoveByQuery(IEnumerable<LicenseFeature> features)
    {
        var item = GetByQuery(features);
        if (item == null)
        {
            return false;
        }

        return ExecuteOperation(
            (context) =>
            {
                context.SavedLogins.Remove(item);
                context.SaveChanges();
            });
    }

    public void RemoveById(Guid id)
    {
        // Searches the loaded list in memory for the id. An unknown id returns without touching
        // the database.
        var item = GetAll().FirstOrDefault((b) => b.Id == id);
        if (item == null)
        {
            return;
        }

        ExecuteOperation(
            (context) =>
            {
                context.SavedLogins.Remove(item);
                context.SaveChanges();
            });
    }

    public void RemoveAll()
    {
        ExecuteOperation(
            (context) =>
            {
                // Deletes every saved selection in one SaveChanges.
                context.SavedLogins.RemoveRange(context.SavedLogins);
                context.SaveChanges();
            });
    }
}
