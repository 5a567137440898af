/*
 * Builds notification details for four license events: a license added, removed or changed, and
 * one product expiring. It does this by flattening license and product models into notification
 * models. The add and remove paths wrap GetNotificationLicenseModel, which converts each product
 * with ToViewModel and then maps it with GetNotificationLicenseProductModel. The change path
 * compares the previous and current license by product Id and sorts products into added, removed
 * and updated lists. No state is kept between calls, so the methods can be called in any order.
 */
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Core.Notifications;
using Velnonor.Licensing.UI.Helpers;
using Velnonor.Licensing.UI.Models;
using Velnonor.Licensing.UI.ViewModels;

namespace Velnonor.Licensing.BackgroundApp.Notifications;

/// <summary>
/// Converts models for notification use.
/// </summary>
internal static class NotificationFactory
{
    /// <summary>
    /// Converts adding model.
    /// </summary>
    /// <param name="license">The license<see cref="LicenseModel"/>.</param>
    /// <returns>The <see cref="INotificationDetails"/>.</returns>
    internal static INotificationDetails GetLicenseAddedNotificationDetails(LicenseModel license)
    {
        return new NotificationDetailsLicenseAdded()
        {
            Model = GetNotificationLicenseModel(license),
        };
    }

    /// <summary>
    /// Converts removing model.
    /// </summary>
    /// <param name="license">The license<see cref="LicenseModel"/>.</param>
    /// <returns>The <see cref="INotificationDetails"/>.</returns>
    internal static INotificationDetails GetLicenseRemovedNotificationDetails(LicenseModel license)
    {
        return new NotificationDetailsLicenseRemove()
        {
            Model = GetNotificationLicenseModel(license),
        };
    }

    /// <summary>
    /// Converts changed model.
    /// </summary>
    /// <param name="license">The license<see cref="LicenseContainerUpdate"/>.</param>
    /// <returns>The <see cref="INotificationDetails"/>.</returns>
    internal static INotificationDetails GetLicenseChangedNotificationDetails(LicenseContainerUpdate license)
    {
        // Unlike the add and remove cases, this payload carries per-product change lists rather
        // than a flat product list.
        return new NotificationDetailsLicenseUpdate()
        {
            Model = GetNotificationLicenseUpdatedModel(license),
        };
    }

    /// <summary>
    /// GetNotificationLicenseModel.
    /// </summary>
    /// <param name="license">The license.</param>
    /// <returns>The <see cref="NotificationLicenseModel"/>.</returns>
    internal static NotificationLicenseModel GetNotificationLicenseModel(LicenseModel license)
    {
        // Each product is converted to its view model first because the product mapper accepts
        // only view models, and Select keeps the product order.
        NotificationLicenseModel model = new()
        {
            Id = license.Id,
            Type = license.Type,
            IsRehostable = license.IsRehostable,
            Products = license.Products.Select(prod => GetNotificationLicenseProductModel(prod.ToViewModel())).ToList(),
        };

        return model;
    }

    /// <summary>
    /// GetNotificationLicenseUpdatedModel.
    /// </summary>
    /// <param name="license">The license<see cref="LicenseContainerUpdate"/>.</param>
    /// <returns>The <see cref="NotificationLicenseUpdateModel"/>.</returns>
    internal static NotificationLicenseUpdateModel GetNotificationLicenseUpdatedModel(LicenseContainerUpdate license)
    {
        // Top-level fields come from Current only, and Previous is read only for the product
        // comparisons below. All three lists start empty, so a license with no product changes
        // yields empty lists rather than null.
        NotificationLicenseUpdateModel model = new()
        {
            Id = license.Current.Id,
            Type = license.Current.Type,
            IsRehostable = license.Current.IsRehostable,
            ProductsAdded = new List<NotificationLicenseProductModel>(),
            ProductsUpdated = new List<NotificationLicenseProductModel>(),
            ProductsRemoved = new List<NotificationLicenseProductModel>(),
        };

        // First pass: a current product whose Id appears nowhere in Previous counts as added. For
        // example, Previous Ids {1,2} and Current Ids {2,3} give ProductsAdded [3].
        foreach (LicenseProductModel currentProduct in license.Current.Products)
        {
            bool found = false;
            foreach (LicenseProductModel old in license.Previous.Products)
            {
                if (currentProduct.Id == old.Id)
                {
                    found = true;
                }
            }

            if (!found)
            {
                model.ProductsAdded.Add(GetNotificationLicenseProductModel(currentProduct.ToViewModel()));
            }
        }

        // Second pass mirrors the first: a previous product whose Id is missing from Current
        // counts as removed, so the same example gives ProductsRemoved [1].
        foreach (LicenseProductModel oldProduct in license.Previous.Products)
        {
            bool found = false;
            foreach (LicenseProductModel currentProduct in license.Current.Products)
            {
                if (currentProduct.Id == oldProduct.Id)
                {
                    found = true;
                }
            }

            if (!found)
            {
                model.ProductsRemoved.Add(GetNotificationLicenseProductModel(oldProduct.ToViewModel()));
            }
        }

        // Third pass covers only Ids present in both lists and compares their view models field by
        // field. In the example, product 2 goes into ProductsUpdated only if one of the compared
        // fields differs.
        foreach (LicenseProductModel currentProduct in license.Current.Products)
        {
            LicenseProductViewModel currentProductViewModel = currentProduct.ToViewModel();
            bool found = false;
            foreach (LicenseProductModel oldProduct in license.Previous.Products)
            {
                LicenseProductViewModel oldProductViewModel = oldProduct.ToViewModel();

                if (currentProductViewModel.Id == oldProductViewModel.Id)
                {
                    // IsLoggedIn takes part in this comparison although it is not copied into the
                    // notification product model, so a login change alone still reports the
                    // product as updated.
                    bool changed = !(currentProductViewModel.Accessibility == oldProductViewModel.Accessibility &&
                    currentProductViewModel.Concurrency == oldProductViewModel.Concurrency && currentProductViewModel.ExpirationDate == oldProductViewModel.ExpirationDate &&
                    currentProductViewModel.Features == oldProductViewModel.Features && currentProductViewModel.LicenseType == oldProductViewModel.LicenseType &&
                    currentProductViewModel.Name == oldProductViewModel.Name && currentProductViewModel.TrialDuration == oldProductViewModel.TrialDuration &&
                    currentProductViewModel.IsLoggedIn == oldProductViewModel.IsLoggedIn);
                    // Here found means "matched and changed", not just "matched". If more than one
                    // previous product shares the Id, the last match decides.
                    found = changed;
                }
            }

            if (found)
            {
                // The already converted current view model is reused, so the notification shows
                // the new values.
                NotificationLicenseProductModel productModel = GetNotificationLicenseProductModel(currentProductViewModel);
                model.ProductsUpdated.Add(productModel);
            }
        }

        return model;
    }

    /// <summary>
    /// GetNotificationLicenseProductModel.
    /// </summary>
    /// <param name="productViewModel">The ProductViewModel.</param>
    /// <returns>The <see cref="NotificationLicenseProductModel"/>.</returns>
    internal static NotificationLicenseProductModel GetNotificationLicenseProductModel(LicenseProductViewModel productViewModel)
    {
        // Only these seven fields are carried over; Features and IsLoggedIn are not.
        NotificationLicenseProductModel productModel = new()
        {
            Id = productViewModel.Id,
            Name = productViewModel.Name,
            ExpirationDate = productViewModel.ExpirationDate,
            Accessibility = productViewModel.Accessibility,
            LicenseType = productViewModel.LicenseType,
            Concurrency = productViewModel.Concurrency,
            TrialDuration = productViewModel.TrialDuration,
        };
        return productModel;
    }

    /// <summary>
    /// GetNotificationExpiredDetails.
    /// </summary>
    /// <param name="model">The license view model.</param>
    /// <param name="productId">The product id of the expired product.</param>
    /// <returns>The notification details that handle an expired license.</returns>
    internal static NotificationDetailsExpiration GetNotificationExpiredDetails(LicenseViewModel model, int productId)
    {
        // Unlike GetNotificationLicenseModel, this model also sets IsRemoteHost and IsUpdatable.
        // Its product list starts empty, so only the expired product is reported.
        NotificationDetailsExpiration details = new()
        {
            Model = new NotificationLicenseModel
            {
                Id = model.Id,
                Type = model.Type,
                IsRehostable = model.IsRehostable,
                Products = new List<NotificationLicenseProductModel>(),
                IsRemoteHost = model.IsRemoteHost,
                IsUpdatable = model.IsUpdatable,
            },
        };

        // First throws InvalidOperationException when no product has this Id, so callers must pass
        // an Id present in model.Products.
        LicenseProductViewModel expiredProduct = model.Products.First(x => x.Id == productId);
        // Uses the same field mapping as GetNotificationLicenseProductModel, built directly from
        // the view model already at hand.
        NotificationLicenseProductModel notificationExpiredModel = new()
        {
            Id = expiredProduct.Id,
            Name = expiredProduct.Name,
            ExpirationDate = expiredProduct.ExpirationDate,
            Accessibility = expiredProduct.Accessibility,
            LicenseType = expiredProduct.LicenseType,
            Concurrency = expiredProduct.Concurrency,
            TrialDuration = expiredProduct.TrialDuration,
        };
        details.Model.Products.Add(notificationExpiredModel);
        return details;
    }
}
