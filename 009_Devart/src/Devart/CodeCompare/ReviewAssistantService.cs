using System.Collections.Generic;

namespace Devart.CodeCompare
{
  /// <summary>
  /// Keeps which repository file and revision a compared (temporary) file stands for, as the source
  /// control action that opened the comparison told it.
  /// </summary>
  public static class ReviewAssistantService
  {
    private static readonly Dictionary<string, string[]> associations = new Dictionary<string, string[]>(System.StringComparer.OrdinalIgnoreCase);

    public static void AssociateRepositoryFile(string action, string file, string repositoryFilePath, string revision)
    {
      lock (associations)
        associations[file] = new[] { action, repositoryFilePath, revision };
    }
  }
}
