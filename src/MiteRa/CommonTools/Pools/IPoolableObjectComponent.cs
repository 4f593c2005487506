/*
 * Pairs a RequestDeallocate method with an OnRequestDeallocate event for components of pooled
 * objects.
 */
using System;

namespace MiteRa.CommonTools.Pools
{
    public interface IPoolableObjectComponent
    {
        event EventHandler OnRequestDeallocate;

        void RequestDeallocate();
    }
}
