/*
 * Device access that holds a fixed list of two writers, FakeDeviceAccess1 and FakeDeviceAccess2,
 * built in the constructor. Enumerate, OnStateChanged and Dispose do nothing, and the class itself
 * never raises StateChanged.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    public class FakeDeviceAccess : IExportDeviceAccess
    {
        private List<IExportDeviceWriter> _writers = new List<IExportDeviceWriter>();
        public FakeDeviceAccess()
        {
            _writers.Add(new FakeDeviceAccess1());
            _writers.Add(new FakeDeviceAccess2());
        }

        public IEnumerable<Braveren.TaltaNia.IExportDeviceWriter> DeviceWriters
        {
            // Returns the list itself, so the same two writers come back on every read.
            get { return _writers; }
        }

        public void OnStateChanged()
        {
        }

        public void Enumerate()
        {
        }

        public event EventHandler StateChanged;
        public void Dispose()
        {
        }

    }
}
