using Devart.IoC;
using Devart.Shell;

namespace Devart.CodeCompare
{
  /// <summary>
  /// The services both hosts share: one container for the process, the product info, the colours
  /// observer the host registers, and the options.
  /// </summary>
  public static class GlobalServices
  {
    private static readonly IocServiceProvider serviceProvider = new IocServiceProvider();
    private static readonly OptionsStorage optionsStorage = new OptionsStorage();

    public static IocServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
    }

    /// <summary>
    /// The standalone program registers its product info at start; for a host that registers none
    /// the product info type of this library is registered on first use.
    /// </summary>
    public static IProductInfo ProductInfo
    {
      get
      {
        if (!serviceProvider.CanResolve(typeof(IProductInfo)))
          serviceProvider.Add(typeof(IProductInfo), CodeCompareUtils.GetProductInfoType());
        return serviceProvider.Resolve<IProductInfo>();
      }
    }

    public static ColorsObserver ColorsObserver
    {
      get { return serviceProvider.Resolve<ColorsObserver>(); }
    }

    public static OptionsStorage OptionsStorage
    {
      get { return optionsStorage; }
    }
  }
}
