/*
 * Serializes face-tracking keyframes to a checksummed BitConverter byte package and parses them
 * back, and also looks up or merges keyframes by time. Each keyframe holds nested face point
 * groups, contour polylines and a time. A whole package can be written in one call by
 * ConvertMontionFaceInfosToArray. It can also be built in pieces: per-info face and contour
 * blocks, then ArrayToKeyframePackage to wrap them with a time into a keyframe block, then
 * ListByteToPackage to join those blocks into the outer package. ConvertArrayToMontionFaceInfos
 * reads the full package, while ConvertArrayToTuple and ConvertArrayToContours read single blocks.
 * Both framing levels use head byte, length, payload, one-byte checksum and tail byte, as verified
 * by CheckData, and every reader bounds-checks through HasBytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Braveren.RenroTia.ElromexTools
{
    using System.Windows;
    using Braveren.TaltaNia;

    /// <summary>
    /// GraphFaceHelper
    /// </summary>
    public static class GraphFaceHelper
    {
        /// <summary>
        /// ConvertArrayToTuple
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="arr"></param>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <returns></returns>
        public static Tuple<List<List<List<Point>>>, MTime> ConvertArrayToTuple(MTime Position, byte[] arr, double positionX = 0, double positionY = 0)
        {
            // Null or empty input gives null, as does every truncation below, so callers get
            // either a full decode or nothing.
            if (arr == null || arr.Length == 0)
            {
                return null;
            }

            int longStart = 0;

            // The header is a leading int followed by the group count, the same shape as a face
            // block preceded by its byte length, as ArrayToKeyframePackage emits it.
            if (!HasBytes(arr, longStart, 8))
            {
                return null;
            }

            int vv1 = BitConverter.ToInt32(arr, longStart);
            longStart += 4;
            int countHead = BitConverter.ToInt32(arr, longStart);
            longStart += 4;

            List<List<List<Point>>> outList = new List<List<List<Point>>>() { };

            // Each group starts with its byte length and its list count; the byte length is
            // stepped over and the lists are parsed by their own counts.
            for (int i = 0; i < countHead; i++)
            {
                if (!HasBytes(arr, longStart, 8))
                {
                    return null;
                }

                int groupByteLength = BitConverter.ToInt32(arr, longStart);
                longStart += 4;
                int countItem = BitConverter.ToInt32(arr, longStart);
                longStart += 4;

                List<List<Point>> item = new List<List<Point>>() { };

                for (int j = 0; j < countItem; j++)
                {
                    if (!HasBytes(arr, longStart, 4))
                    {
                        return null;
                    }

                    int countPoint = BitConverter.ToInt32(arr, longStart);
                    longStart += 4;

                    // The product is taken as long so a huge count cannot overflow int; for
                    // example, 3 points need 24 bytes. A negative count passes with size 0 and
                    // yields an empty list.
                    if (!HasBytes(arr, longStart, (long)countPoint * 8))
                    {
                        return null;
                    }

                    List<Point> itemPoints = new List<Point>();

                    for (int k = 0; k < countPoint; k++)
                    {
                        // The offsets are added after narrowing to float, so positionX = 10 and a
                        // stored x of 2.5 give a point x of 12.5.
                        float x = (float)positionX + BitConverter.ToSingle(arr, longStart);
                        longStart += 4;
                        float y = (float)positionY + BitConverter.ToSingle(arr, longStart);
                        longStart += 4;
                        Point p = new Point(x, y);

                        itemPoints.Add(p);
                    }

                    item.Add(itemPoints);
                }

                outList.Add(item);
            }

            return new Tuple<List<List<List<Point>>>, MTime>(outList, Position);
        }

        /// <summary>
        /// ConvertMontionFaceInfosToArray
        /// </summary>
        /// <param name="infos"></param>
        /// <param name="frameLength"></param>
        /// <returns></returns>
        public static byte[] ConvertMontionFaceInfosToArray(List<MontionFaceInfo> infos, double frameLength)
        {
            // Null or empty input gives null rather than an empty package.
            if (infos == null || infos.Count == 0)
            {
                return null;
            }

            // outBytes becomes the outer package, while arrs collects the framed keyframe blocks
            // that go inside it.
            List<byte> outBytes = new List<byte>() { };
            List<byte> arrs = new List<byte>() { };

            foreach (MontionFaceInfo info in infos)
            {
                List<byte> kArrs = new List<byte>() { };
                List<byte> kData = new List<byte>() { };
                List<byte> faceArr = new List<byte>() { };

                #region ⑴FacePoints数据

                // A null FacePoints leaves faceArr empty, so the keyframe records a face length of
                // 0, which the reader treats as no faces.
                if (info.FacePoints != null)
                {
                    faceArr.AddRange(BitConverter.GetBytes(info.FacePoints.Count));

                    foreach (List<List<Point>> item in info.FacePoints)
                    {
                        List<byte> itemFaceArr = new List<byte>();

                        itemFaceArr.AddRange(BitConverter.GetBytes(item.Count));
                        foreach (List<Point> ternary in item)
                        {
                            itemFaceArr.AddRange(BitConverter.GetBytes(ternary.Count));
                            foreach (Point point in ternary)
                            {
                                itemFaceArr.AddRange(BitConverter.GetBytes((float)point.X));
                                itemFaceArr.AddRange(BitConverter.GetBytes((float)point.Y));
                            }
                        }

                        // Each group is written as its byte length followed by its bytes. For
                        // example, one list of 2 points makes itemFaceArr 4 + 4 + 16 = 24 bytes,
                        // so 28 bytes land in faceArr.
                        faceArr.AddRange(BitConverter.GetBytes(itemFaceArr.Count));
                        faceArr.AddRange(itemFaceArr);
                    }
                }

                #endregion

                #region ⑵ContoursPoints数据

                List<byte> contoursArr = new List<byte>() { };

                // The contour section holds a count, then for each contour its point count and
                // float x/y pairs; null contours leave it empty and its length 0.
                if (info.ContoursPoints != null)
                {
                    contoursArr.AddRange(BitConverter.GetBytes(info.ContoursPoints.Count));

                    foreach (List<Point> item in info.ContoursPoints)
                    {
                        contoursArr.AddRange(BitConverter.GetBytes(item.Count));
                        foreach (Point point in item)
                        {
                            contoursArr.AddRange(BitConverter.GetBytes((float)point.X));
                            contoursArr.AddRange(BitConverter.GetBytes((float)point.Y));
                        }
                    }

                }

                #endregion

                // Payload order is time, face byte length, face bytes, contour byte length,
                // contour bytes, which is the order ConvertArrayToMontionFaceInfos reads them in.
                kData.AddRange(BitConverter.GetBytes(info.Time.Seconds));
                kData.AddRange(BitConverter.GetBytes(faceArr.Count));
                kData.AddRange(faceArr);
                kData.AddRange(BitConverter.GetBytes(contoursArr.Count));
                kData.AddRange(contoursArr);

                //块长度结果
                byte[] kDataLengthBytes = BitConverter.GetBytes(kData.Count);

                // A keyframe block is head, payload length, payload, checksum, tail.
                kArrs.Add(KeyframeHead);
                kArrs.AddRange(kDataLengthBytes);
                kArrs.AddRange(kData);

                //校验和
                byte kSum = (byte)(GetSum(kData.ToArray(), 0, kData.Count) + GetSum(kDataLengthBytes, 0, kDataLengthBytes.Length));
                kArrs.Add(kSum);
                kArrs.Add(KeyframeTail);

                //累加到一起，整个大块
                arrs.AddRange(kArrs);
            }

            //整个数据包数据
            //⑸frameLength数据
            byte[] framLengthBytes = BitConverter.GetBytes(frameLength);

            //数据块
            byte[] ArrBytes = BitConverter.GetBytes(arrs.Count + framLengthBytes.Length);

            // The length field counts the frame length field plus all keyframe blocks, but not the
            // head, the length field itself, the checksum or the tail.
            outBytes.Add(DataHead);
            outBytes.AddRange(ArrBytes);
            outBytes.AddRange(framLengthBytes);
            outBytes.AddRange(arrs);

            //校验和
            byte sum = (byte)(GetSum(arrs.ToArray(), 0, arrs.Count)
                        + GetSum(ArrBytes, 0, ArrBytes.Length)
                        + GetSum(framLengthBytes, 0, framLengthBytes.Length));
            // Same rule as the keyframes: the checksum covers every byte between DataHead and the
            // checksum itself.
            outBytes.Add(sum);
            outBytes.Add(DataTail);

            return outBytes.ToArray();
        }

        /// <summary>
        /// ConvertArrayToMontionFaceInfos
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static List<MontionFaceInfo> ConvertArrayToMontionFaceInfos(byte[] arr)
        {
            // Null, empty, badly framed or too-short input gives an empty list rather than null.
            // Truncation found later returns the keyframes decoded up to that point.
            List<MontionFaceInfo> outList = new List<MontionFaceInfo>() { };
            if (arr == null || arr.Length == 0)
            {
                return outList;
            }

            //检测数据包
            if (!CheckData(arr, 0, arr.Length - 1, DataHead, DataTail))
            {
                return outList;
            }

            // The whole-package check has already passed, so parsing starts after DataHead and
            // needs 12 bytes for the length field and the double frame length.
            int dataStart = 1;

            if (!HasBytes(arr, dataStart, 12))
            {
                return outList;
            }

            //⑴数据包长度
            int dataLength = BitConverter.ToInt32(arr, dataStart);
            dataStart += 4;

            //⑸frameLength
            double frameLength = BitConverter.ToDouble(arr, dataStart);
            dataStart += 8;

            int kStart = 0;
            MTime kTime = default(MTime);
            // The loop stops two bytes before the end, leaving the package checksum and DataTail
            // unparsed. Each pass either reads a keyframe header or, otherwise, the face and
            // contour sections of the keyframe whose header was read last.
            while (dataStart < arr.Length - 2)
            {
                if (arr[dataStart] == KeyframeHead)
                {
                    kStart = dataStart;
                    dataStart++;

                    // These 12 bytes are the 4-byte payload length and the time stored as an
                    // 8-byte double.
                    if (!HasBytes(arr, dataStart, 12))
                    {
                        return outList;
                    }

                    //kCtl长度
                    int kctlLength = BitConverter.ToInt32(arr, dataStart);
                    dataStart += 4;

                    //kCtl的数据
                    kTime = (MTime)BitConverter.ToDouble(arr, dataStart);
                    dataStart += 8;
                }
                else
                {
                    //⑹faceArr数据
                    List<List<List<Point>>> faceArr = new List<List<List<Point>>>() { };

                    if (!HasBytes(arr, dataStart, 4))
                    {
                        return outList;
                    }

                    int faceLength = BitConverter.ToInt32(arr, dataStart);
                    dataStart += 4;

                    // A face length of 0 means the writer had no FacePoints, so faceArr stays
                    // empty.
                    if (faceLength > 0)
                    {
                        if (!HasBytes(arr, dataStart, 4))
                        {
                            return outList;
                        }

                        int faceGroupCount = BitConverter.ToInt32(arr, dataStart);
                        dataStart += 4;

                        for (int i = 0; i < faceGroupCount; i++)
                        {
                            if (!HasBytes(arr, dataStart, 8))
                            {
                                return outList;
                            }

                            int groupByteLength = BitConverter.ToInt32(arr, dataStart);
                            dataStart += 4;

                            int ternaryCount = BitConverter.ToInt32(arr, dataStart);
                            dataStart += 4;

                            List<List<Point>> item = new List<List<Point>>() { };

                            for (int j = 0; j < ternaryCount; j++)
                            {
                                List<Point> ternary = new List<Point>() { };
                                if (!HasBytes(arr, dataStart, 4))
                                {
                                    return outList;
                                }

                                int pointCount = BitConverter.ToInt32(arr, dataStart);
                                dataStart += 4;

                                // The long product keeps a large point count from overflowing; a
                                // negative count yields an empty list.
                                if (!HasBytes(arr, dataStart, (long)pointCount * 8))
                                {
                                    return outList;
                                }

                                for (int k = 0; k < pointCount; k++)
                                {
                                    float x = BitConverter.ToSingle(arr, dataStart);
                                    dataStart += 4;
                                    float y = BitConverter.ToSingle(arr, dataStart);
                                    dataStart += 4;

                                    Point p = new Point(x, y);
                                    ternary.Add(p);
                                }

                                item.Add(ternary);
                            }

                            faceArr.Add(item);
                        }
                    }

                    List<List<Point>> _contoursArr = new List<List<Point>>() { };

                    if (!HasBytes(arr, dataStart, 4))
                    {
                        return outList;
                    }

                    int contoursLength = BitConverter.ToInt32(arr, dataStart);
                    dataStart += 4;

                    // A contour length of 0 means no contours were written, so _contoursArr stays
                    // empty.
                    if (contoursLength > 0)
                    {
                        if (!HasBytes(arr, dataStart, 4))
                        {
                            return outList;
                        }

                        int contourCount = BitConverter.ToInt32(arr, dataStart);
                        dataStart += 4;

                        for (int k = 0; k < contourCount; k++)
                        {
                            if (!HasBytes(arr, dataStart, 4))
                            {
                                return outList;
                            }

                            int pointCount = BitConverter.ToInt32(arr, dataStart);
                            dataStart += 4;

                            if (!HasBytes(arr, dataStart, (long)pointCount * 8))
                            {
                                return outList;
                            }
                            List<Point> item = new List<Point>() { };
                            for (int m = 0; m < pointCount; m++)
                            {
                                float x = BitConverter.ToSingle(arr, dataStart);
                                dataStart += 4;
                                float y = BitConverter.ToSingle(arr, dataStart);
                                dataStart += 4;
                                Point p = new Point(x, y);
                                item.Add(p);
                            }

                            _contoursArr.Add(item);
                        }
                    }

                    //检测KeyframeTail
                    dataStart++;
                    // The increment just before this steps over the keyframe checksum byte, so
                    // arr[dataStart] should now be the tail.
                    if (!HasBytes(arr, dataStart, 1))
                    {
                        return outList;
                    }

                    // A keyframe is added only when both its tail and its checksum match. Moving
                    // past the tail lets the next pass land on the following KeyframeHead.
                    if (arr[dataStart] == KeyframeTail)
                    {
                        //检测数据包
                        if (CheckData(arr, kStart, dataStart, KeyframeHead, KeyframeTail))
                        {
                            MontionFaceInfo info = new MontionFaceInfo();
                            info.Time = kTime;
                            info.FacePoints = faceArr;
                            info.ContoursPoints = _contoursArr;
                            outList.Add(info);
                        }

                        dataStart++;
                    }
                }
            }

            return outList;
        }

        /// <summary>
        /// ConvertMontionFaceInfoToFaceArray
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static byte[] ConvertMontionFaceInfoToFaceArray(MontionFaceInfo info)
        {
            // Returns an empty array for null info or null FacePoints; ArrayToKeyframePackage then
            // prefixes an empty array with length 0.
            List<byte> faceArr = new List<byte>();

            if (info == null)
            {
                return faceArr.ToArray();
            }

            if (info.FacePoints != null)
            {
                // Unlike the combined writer, there is no byte-length prefix here.
                // ArrayToKeyframePackage adds the length field the reader expects in front of the
                // count.
                faceArr.AddRange(BitConverter.GetBytes(info.FacePoints.Count));

                foreach (List<List<Point>> item in info.FacePoints)
                {
                    List<byte> itemFaceArr = new List<byte>();

                    itemFaceArr.AddRange(BitConverter.GetBytes(item.Count));
                    foreach (List<Point> ternary in item)
                    {
                        itemFaceArr.AddRange(BitConverter.GetBytes(ternary.Count));
                        foreach (Point point in ternary)
                        {
                            itemFaceArr.AddRange(BitConverter.GetBytes((float)point.X));
                            itemFaceArr.AddRange(BitConverter.GetBytes((float)point.Y));
                        }
                    }

                    faceArr.AddRange(BitConverter.GetBytes(itemFaceArr.Count));
                    faceArr.AddRange(itemFaceArr);
                }
            }

            return faceArr.ToArray();
        }

        /// <summary>
        /// ConvertMontionFaceInfoToContoursArray
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static byte[] ConvertMontionFaceInfoToContoursArray(MontionFaceInfo info)
        {
            // Returns the contour section on its own (count, then each contour's point count and
            // float pairs), empty for null info or contours; ConvertArrayToContours reads this
            // layout back.
            List<byte> contoursArr = new List<byte>();

            if (info == null)
            {
                return contoursArr.ToArray();
            }

            if (info.ContoursPoints != null)
            {
                contoursArr.AddRange(BitConverter.GetBytes(info.ContoursPoints.Count));

                foreach (List<Point> item in info.ContoursPoints)
                {
                    contoursArr.AddRange(BitConverter.GetBytes(item.Count));
                    foreach (Point point in item)
                    {
                        contoursArr.AddRange(BitConverter.GetBytes((float)point.X));
                        contoursArr.AddRange(BitConverter.GetBytes((float)point.Y));
                    }
                }
            }

            return contoursArr.ToArray();
        }

        /// <summary>
        /// ConvertArrayToContours
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static List<List<Point>> ConvertArrayToContours(byte[] arr)
        {
            // Null, empty or truncated input returns null, never a partial list.
            if (arr == null || arr.Length == 0)
            {
                return null;
            }

            List<List<Point>> _contoursArr = new List<List<Point>>() { };

            int dataStart = 0;

            if (!HasBytes(arr, dataStart, 4))
            {
                return null;
            }

            int contourCount = BitConverter.ToInt32(arr, dataStart);
            dataStart += 4;

            for (int k = 0; k < contourCount; k++)
            {
                if (!HasBytes(arr, dataStart, 4))
                {
                    return null;
                }

                int pointCount = BitConverter.ToInt32(arr, dataStart);
                dataStart += 4;

                if (!HasBytes(arr, dataStart, (long)pointCount * 8))
                {
                    return null;
                }
                List<Point> item = new List<Point>() { };
                for (int m = 0; m < pointCount; m++)
                {
                    float x = BitConverter.ToSingle(arr, dataStart);
                    dataStart += 4;
                    float y = BitConverter.ToSingle(arr, dataStart);
                    dataStart += 4;
                    Point p = new Point(x, y);
                    item.Add(p);
                }

                _contoursArr.Add(item);
            }

            return _contoursArr;
        }

        #region 私有方法

        /// <summary>
        /// Adds the bytes in [start, end) into a byte, so the total wraps mod 256; start 1 and end
        /// 4 sum indices 1 to 3.
        /// </summary>
        private static byte GetSum(byte[] list, int start, int end)
        {
            byte sum = 0;
            for (int i = start; i < end; i++)
            {
                sum += list[i];
            }

            return sum;
        }

        /// <summary>
        /// Requires head at start, tail at end, and data[end - 1] equal to the wrapped sum of bytes
        /// start + 1 through end - 2, which is everything between head and checksum. For a 23-byte
        /// keyframe at 0..22, bytes 1..20 are summed and compared with byte 21.
        /// </summary>
        private static bool CheckData(byte[] data, int start, int end, byte head, byte tail)
        {
            if (data == null || (data.Length <= end))
            {
                return false;
            }

            if (data[start] != head)
            {
                return false;
            }

            if (data[end] != tail)
            {
                return false;
            }

            if (GetSum(data, start + 1, end - 1) != data[end - 1])
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when size bytes are available from start. Long arithmetic avoids overflow and a
        /// negative size counts as 0: with Length 20 and start 12, size 8 is true and size 9 is
        /// false.
        /// </summary>
        private static bool HasBytes(byte[] data, int start, long size)
        {
            return start >= 0 && start <= data.Length && Math.Max(size, 0L) <= (long)data.Length - start;
        }

        #endregion

        #region 协议头尾

        ///<summary>
        ///主头尾
        ///</summary>
        public static byte DataHead = 0xEE;
        public static byte DataTail = 0xEF;

        /// <summary>
        /// Keyframe framing bytes; the reader treats any position whose byte equals KeyframeHead as
        /// the start of a keyframe header.
        /// </summary>
        public static byte KeyframeHead = 0xFE;
        public static byte KeyframeTail = 0xFF;

        #endregion

        #region 公共方法

        /// <summary>
        /// ListByteToPackage
        /// </summary>
        /// <param name="list"></param>
        /// <param name="frameLength"></param>
        /// <returns></returns>
        public static byte[] ListByteToPackage(List<byte[]> list, double frameLength)
        {
            // Joins already framed keyframe blocks, such as ArrayToKeyframePackage output, into
            // the outer package with the same layout and checksum as
            // ConvertMontionFaceInfosToArray. One 23-byte block gives a length field of 31 and a
            // 38-byte package.
            List<byte> outBytes = new List<byte>() { };
            List<byte> infoArr = new List<byte>() { };

            for (int i = 0; i < list.Count; i++)
            {
                infoArr.AddRange(list[i]);
            }

            //整个数据包数据
            //⑸frameLength数据
            byte[] framLengthBytes = BitConverter.GetBytes(frameLength);

            //数据块
            byte[] ArrBytes = BitConverter.GetBytes(infoArr.Count + framLengthBytes.Length);

            outBytes.Add(DataHead);
            outBytes.AddRange(ArrBytes);
            outBytes.AddRange(framLengthBytes);
            outBytes.AddRange(infoArr);

            //校验和
            byte sum = (byte)(GetSum(infoArr.ToArray(), 0, infoArr.Count)
                        + GetSum(ArrBytes, 0, ArrBytes.Length)
                        + GetSum(framLengthBytes, 0, framLengthBytes.Length));
            outBytes.Add(sum);
            outBytes.Add(DataTail);

            return outBytes.ToArray();
        }

        /// <summary>
        /// ArrayToKeyframePackage
        /// </summary>
        /// <param name="position"></param>
        /// <param name="face_arr"></param>
        /// <param name="mask_arr"></param>
        /// <returns></returns>
        public static byte[] ArrayToKeyframePackage(MTime position, byte[] face_arr = null, byte[] mask_arr = null)
        {
            // The payload is the position as a double, then each array preceded by its length, or
            // a bare 0 for null. With both arrays null the payload is 16 bytes and the block is
            // 23.
            List<byte> kArrs = new List<byte>() { };
            List<byte> data = new List<byte>() { };

            data.AddRange(BitConverter.GetBytes((double)position));
            data.AddRange(face_arr == null ? BitConverter.GetBytes(0) : BitConverter.GetBytes(face_arr.Length).Concat(face_arr).ToArray());
            data.AddRange(mask_arr == null ? BitConverter.GetBytes(0) : BitConverter.GetBytes(mask_arr.Length).Concat(mask_arr).ToArray());

            //块长度结果
            byte[] kDataLengthBytes = BitConverter.GetBytes(data.Count);

            kArrs.Add(KeyframeHead);
            kArrs.AddRange(kDataLengthBytes);
            kArrs.AddRange(data);

            //校验和
            byte kSum = (byte)(GetSum(data.ToArray(), 0, data.Count) + GetSum(kDataLengthBytes, 0, kDataLengthBytes.Length));
            kArrs.Add(kSum);
            kArrs.Add(KeyframeTail);

            return kArrs.ToArray();
        }

        /// <summary>
        /// GetCurrentFaceInfo
        /// </summary>
        /// <param name="faces"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static MontionFaceInfo GetCurrentFaceInfo(List<MontionFaceInfo> faces, double position)
        {
            // Returns the first item whose Time lies within 0.001 of position, or null when none
            // does or faces is null or empty.
            if (faces == null || faces.Count == 0)
            {
                return null;
            }

            foreach (MontionFaceInfo item in faces)
            {
                if (Math.Abs((double)(item.Time - (MTime)position)) < 0.001)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// GetCurrentFaceInfo
        /// </summary>
        /// <param name="faces"></param>
        /// <param name="modify_faces"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static MontionFaceInfo GetCurrentFaceInfo(List<MontionFaceInfo> faces, List<MontionFaceInfo> modify_faces, double position)
        {
            // Entries in modify_faces win over faces at the same time; faces is searched only when
            // no modified entry matches.
            if (modify_faces != null && modify_faces.Count != 0)
            {
                foreach (MontionFaceInfo item in modify_faces)
                {
                    if (Math.Abs((double)(item.Time - (MTime)position)) < 0.001)
                    {
                        return item;
                    }
                }
            }

            if (faces == null || faces.Count == 0)
            {
                return null;
            }

            foreach (MontionFaceInfo item in faces)
            {
                if (Math.Abs((double)(item.Time - (MTime)position)) < 0.001)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// 相同的sec则用新值替换原值
        /// </summary>
        /// <param name="oldFaces"></param>
        /// <param name="newFaces"></param>
        /// <returns></returns>
        public static List<MontionFaceInfo> MergeMontionFaceInfos(List<MontionFaceInfo> oldFaces, List<MontionFaceInfo> newFaces)
        {
            // This sorts the caller's newFaces in place, and then removes matched entries from
            // that same list. New entries earlier than the current old entry are skipped over.
            newFaces.Sort((MontionFaceInfo a, MontionFaceInfo b) => { return (a.Time > b.Time ? 1 : (a.Time < b.Time ? -1 : 0)); });

            // Worked example: old times 1, 2, 3 and new times 5, 2.0005 sort to 2.0005, 5. Old 2
            // is replaced by a copy carrying 2.0005, leaving only 5, which is appended and sorted
            // in to give 1, 2.0005, 3, 5.
            int index = 0;
            int newIndex = 0;

            // The algorithm relies on oldFaces already being sorted by Time.
            while (index < oldFaces.Count)
            {
                // Skips new entries that are earlier than the current old one by more than the
                // tolerance; newIndex only moves forward.
                while (newIndex < newFaces.Count && newFaces[newIndex].Time < oldFaces[index].Time && Math.Abs((double)(oldFaces[index].Time - newFaces[newIndex].Time)) >= 0.001)
                {
                    newIndex++;
                }

                if (newIndex < newFaces.Count)
                {
                    if (Math.Abs((double)(oldFaces[index].Time - newFaces[newIndex].Time)) < 0.001)
                    {
                        // The replacement is a fresh object sharing the new entry's point lists.
                        // Removing the entry keeps it from being appended below and leaves
                        // newIndex on the next candidate.
                        MontionFaceInfo newInfo = new MontionFaceInfo();
                        newInfo.Time = newFaces[newIndex].Time;
                        newInfo.FacePoints = newFaces[newIndex].FacePoints;
                        newInfo.ContoursPoints = newFaces[newIndex].ContoursPoints;

                        oldFaces[index] = newInfo;
                        newFaces.RemoveAt(newIndex);
                    }
                }

                index++;
            }

            // Entries left here matched no old time and are appended before the final sort by
            // Time.
            oldFaces.AddRange(newFaces);

            oldFaces.Sort((MontionFaceInfo a, MontionFaceInfo b) => { return (a.Time > b.Time ? 1 : (a.Time < b.Time ? -1 : 0)); });

            return oldFaces;
        }

        #endregion
    }
}
