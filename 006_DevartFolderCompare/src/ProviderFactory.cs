using Devart.FolderCompare;
using Devart.IoC;

/// <summary>
/// serviceProvider must be set through SetServiceProvider before any Create call, because every
/// provider is built with it.
/// </summary>
internal static class ProviderFactory
{

    private static IocServiceProvider serviceProvider;

    public static void SetServiceProvider(IocServiceProvider serviceProvider)
    {
        ProviderFactory.serviceProvider = serviceProvider;
    }

    public static IFileSystemAccess CreateProvider(string diffPack){
        return new FileSystemNodeInfoProvider(ProviderFactory.serviceProvider, diffPack);
    }

    public static ITreeProvider CreateTreeProvider(string diffPack)
    {
        // The tree provider gets its own node info provider for the same diffPack.
        return new FolderTreeProvider(diffPack, ProviderFactory.CreateNodeInfoProvider(diffPack));
    }

    private static INodeInfoProvider CreateNodeInfoProvider(string diffPack)
    {
        return new FileSystemNodeInfoProvider(ProviderFactory.serviceProvider, diffPack);
    }
}
