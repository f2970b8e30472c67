using System;
using System.Linq.Expressions;

namespace Mivetia.EasyScan.UI.Models
{
    /// <summary>
    /// Models set their properties in chains, e.g. model.SetProperty(x => x.Name, "A").SetProperty(...).
    /// </summary>
    public interface IFluentInterface<T>
    {
        T SetProperty(Expression<Func<T, object>> property, object value);
    }
}
