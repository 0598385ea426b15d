/*
 * Plain data holder with no behaviour, pairing one time value with frame face points nested three
 * levels deep and contour points nested two levels; the lists stay null until assigned.
 */
using System.Collections.Generic;
using System.Windows;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.ElromexTools
{
    public class MontionFaceInfo
    {
        /// <summary>
        /// 当前时间点
        /// </summary>
        public MTime Time { get; set; }
        /// <summary>
        /// 当前帧的所有人脸点
        /// </summary>
        public List<List<List<Point>>> FacePoints { get; set; }
        /// <summary>
        /// 脸部轮廓线上的点
        /// </summary>
        public List<List<Point>> ContoursPoints { get; set; }
    }
}
