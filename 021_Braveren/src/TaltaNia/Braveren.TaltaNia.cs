/*
 * Declares the IPType enumeration, whose only member IPT_Time has the explicit value 1.
 */
namespace Braveren.TaltaNia {
    using Braveren.AppFramework;
    using System.Windows;
    using Braveren.TaltaNia;
    using System.Collections.Concurrent;
    public enum IPType {
        IPT_Time = 1,
    }
}
