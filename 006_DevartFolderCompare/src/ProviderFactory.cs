/*
 * Builds file-system providers for a folder path, each call returning a new instance.
 * SetServiceProvider must run first, because the service provider is passed into every
 * FileSystemNodeInfoProvider as it stands.
 */
using Devart.FolderCompare;
using Devart.IoC;

internal static class ProviderFactory
{

    /// <summary>
    /// Shared by all calls; replaced on each SetServiceProvider call.
    /// </summary>
    private static IocServiceProvider serviceProvider;

    public static void SetServiceProvider(IocServiceProvider serviceProvider)
    {
        ProviderFactory.serviceProvider = serviceProvider;
    }

    public static IFileSystemAccess CreateProvider(string folderPath){
        return new FileSystemNodeInfoProvider(ProviderFactory.serviceProvider, folderPath);
    }

    public static ITreeProvider CreateTreeProvider(string folderPath)
    {
        // The tree provider gets its own node info provider for the same folderPath.
        return new FolderTreeProvider(folderPath, ProviderFactory.CreateNodeInfoProvider(folderPath));
    }

    private static INodeInfoProvider CreateNodeInfoProvider(string folderPath)
    {
        return new FileSystemNodeInfoProvider(ProviderFactory.serviceProvider, folderPath);
    }
}
