/*
 * Registers the dialog services with an Autofac container builder, each as a single shared
 * instance. The configuration is built when first resolved: a fresh default object that the
 * caller's callback, if given, fills in using the resolving context. The dialog service receives a
 * delegate that creates general dialog windows, so it gets new windows through that delegate and
 * not from the container.
 */
#nullable enable
using System;
using System.Diagnostics.CodeAnalysis;
using AlbeLix.Helpers;
using AlbeLix.Interfaces;
using TordeLio.Abstractions.Interfaces;
using TordeLio.Abstractions.Model;
using TordeLio.Abstractions.Services;
using TordeLio.BeldaTor.Services;
using Autofac;

using IAppearDialogService = TordeLio.BeldaTor.Services.BeldaTorDialogService;
using AppearDialogPresenter = TordeLio.BeldaTor.Services.BeldaTorPresenter;

using AppearDialogWindow = TordeLio.BeldaTor.View.Dialogs.GeneralDialog;

namespace TordeLio.BeldaTor.Autofac
{
    /// <summary>
    /// Autofac extension for registering additional 'Appear' dialogs.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ContainerBuilderExtensions
    {
        public static void RegisterTordeLio(this ContainerBuilder builder, Action<IComponentContext, TordeLioConfiguration> configure)
        {
            builder.Register(ctx =>
                {
                    var options = new TordeLioConfiguration();

                    // With a null callback, the default configuration is registered unchanged.
                    configure?.Invoke(ctx, options);
                    return options;
                })
                .SingleInstance();

            // If IAppResourceProvider is registered elsewhere, this registration is skipped and
            // that one is kept.
            builder.RegisterType<ApplicationResourceProvider>().As<IAppResourceProvider>().IfNotRegistered(typeof(IAppResourceProvider)).SingleInstance();
            builder.RegisterType<DialogTextsFactory>().SingleInstance();

            builder.RegisterType<AppearDialogPresenter>().As<IMessageBoxPresenter>().SingleInstance();

            // Any constructor parameter of the delegate's type is given a delegate wrapping
            // CreateGeneralDialog.
            builder.RegisterType<IAppearDialogService>().WithParameter((pi, ctx) => pi.ParameterType == typeof(IAppearDialogService.CreateDialogDelegate),
                    (pi, ctx) => new IAppearDialogService.CreateDialogDelegate(CreateGeneralDialog))
                .As<IDialogService>()
                .SingleInstance();
        }

        /// <summary>
        /// Each call builds a new window whose DataContext is the given object.
        /// </summary>
        private static object CreateGeneralDialog(object dataContext) => new AppearDialogWindow() { DataContext = dataContext };
    }
}
