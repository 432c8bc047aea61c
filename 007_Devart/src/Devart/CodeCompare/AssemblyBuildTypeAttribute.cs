using System;
namespace Devart.CodeCompare
{
  /// <summary>
  /// Определяет относится ли сборка к конкретному типу.
  /// Несколько одинаковых параметров BuildType указывать нельзя.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1018:MarkAttributesWithAttributeUsage")]
  public sealed class AssemblyBuildTypeAttribute : Attribute
  {
    private readonly Devart.Common.BuildType _BuildType;

    /// <summary>
    /// Создание экземпляра класса
    /// </summary>
    /// <param name="buildType">Тип сборки</param>
    public AssemblyBuildTypeAttribute(Devart.Common.BuildType buildType)
    {
      _BuildType = buildType;
    }

    /// <summary>
    /// Тип сборки
    /// </summary>
    public Devart.Common.BuildType BuildType
    {
      get { return _BuildType; }
    }

  }
}
