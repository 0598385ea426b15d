/*
 * Plain record of a render: its name, a RenderTime value and details text.
 */
using System;

namespace Braveren.TaltaNia
{
    public class RenderInfo
    {
        public String Name;
        public Double RenderTime;
        public String Details;
    };
}
