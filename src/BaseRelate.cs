/*
 * Base for wrappers around one table row: the constructor stores the row and immediately calls the
 * derived Apply, before any derived constructor body runs.
 */
using UnityEngine;
using CardDefense;

public abstract class BaseRelate<TRelateTableModel> where TRelateTableModel : class
{
    public object Parameter;
    public abstract void Apply();
    public BaseRelate(object parameter)
    {
        Parameter = parameter;
        Apply();
    }
    /// <summary>
    /// A row of another type makes this cast throw. A null row passes and makes HasRelate false.
    /// </summary>
    public virtual TRelateTableModel Relate { get { return (TRelateTableModel)Parameter; } }
    public virtual bool HasRelate { get { return Relate != null; } }
}
