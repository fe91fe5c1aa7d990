/*
 * Builds an Autofac container that can resolve the main window and its view model as their own
 * types.
 */
using Autofac;
using Red_Inventory_Management.ViewModel;
using Red_Inventory_Management.Views;

namespace WPFValidationDisplayErrors.Startup
{
    public class Bootstrapper
    {
        public IContainer Bootstrap()
        {
            var builder = new ContainerBuilder();

            builder.RegisterType<MainWindowViewModel>().AsSelf();
            builder.RegisterType<MainWindow>().AsSelf();

            return builder.Build();
        }
    }
}
