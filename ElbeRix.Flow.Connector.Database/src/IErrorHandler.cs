/*
 * Internal contract exposing one read-only Exception property for implementers.
 */
using System;

namespace ElbeRix.Flow.Connector.Database
{
    internal interface IErrorHandler
    {
        Exception Exception { get; }
    }
}
