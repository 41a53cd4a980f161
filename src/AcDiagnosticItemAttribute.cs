/*
 * Marks a class as a boot diagnostic item, giving the title shown on its row and a priority.
 * AcFrameDiagnostic sorts items so that lower priority values run first.
 */
using System;

/// <summary>
/// 診断項目用の属性クラス
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class AcDiagnosticItemAttribute : Attribute
{
    public string name { get; protected set; }

    public int priority { get; protected set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name"></param>
    public AcDiagnosticItemAttribute(string name, int priority = 0)
    {
        this.name = name;
        this.priority = priority;
    }
}
