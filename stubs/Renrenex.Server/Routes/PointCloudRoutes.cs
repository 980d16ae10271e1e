// Stand-in for the hub's point-cloud backend and the Azure blob storage it hands out (see README): the SAS route, the
// definition and thumbnail routes computed from a cloud's data file, and a blob route that serves the data file and the
// scans' panoramas with HTTP Range to holders of a valid SAS.
// The blobs lie in the folder of setting PointCloud:BlobPath (default: blob/ beside the server's binaries), one folder a file id:
//   cloud.aic     int32 scan count; a scan: 7 float32 (translation x, y, z, rotation quaternion x, y, z, w);
//                 then the points, 15 bytes each: float32 x, y, z and the r, g, b bytes (read by PointCloudViewer.js)
//   pano/{i}.bmp  the equirectangular panorama of scan i, rendered from the cloud in the mapping of three's SphereGeometry
// All numbers little-endian, coordinates in metres, Z up. A sample cloud (a room with two scan positions) is made at start.
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using SolleNex.AccuView.E57.Shared;
using SolleNex.AccuView.E57.Shared.Schema;

namespace Renrenex.Server.Routes;

public static class PointCloudRoutes
{
    #region Constants...

    public const string c_SampleFileId = "0e57c10d-0006-4000-8000-000000000006";
    public const string c_CloudFile = "cloud.aic";
    private const int c_PointBytes = 15;
    private const int c_ScanBytes = 28;
    private const int c_PanoWidth = 1024;
    private const int c_ThumbWidth = 256;
    #endregion


    #region Routes...

    public static void MapPointCloudRoutes(this WebApplication app)
    {
        string l_BlobPath = app.Configuration["PointCloud:BlobPath"] ?? Path.Combine(AppContext.BaseDirectory, "blob");
        byte[] l_Key = RandomNumberGenerator.GetBytes(32);
        WriteSample(Path.Combine(l_BlobPath, c_SampleFileId));

        // a SAS for the blobs of one file, valid for an hour
        app.MapGet("/api/AzureBlobSAS/get/{fileId:guid}", (Guid fileId) =>
        {
            long l_Expiry = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
            return $"se={l_Expiry}&sig={Sign(l_Key, fileId, l_Expiry)}";
        }).RequireAuthorization();

        app.MapGet("/api/pointcloud/definition/{fileId:guid}", (Guid fileId) =>
        {
            string l_File = Path.Combine(l_BlobPath, fileId.ToString(), c_CloudFile);
            return File.Exists(l_File) ? Results.Ok(ReadDefinition(File.ReadAllBytes(l_File))) : Results.NotFound();
        }).RequireAuthorization();

        // the cloud seen from above, the highest point of each pixel
        app.MapGet("/api/pointcloud/thumb/{fileId:guid}", (Guid fileId) =>
        {
            string l_File = Path.Combine(l_BlobPath, fileId.ToString(), c_CloudFile);
            if (!File.Exists(l_File))
            {
                return Results.NotFound();
            }
            byte[] l_Data = File.ReadAllBytes(l_File);
            var l_Definition = ReadDefinition(l_Data);
            double l_Scale = (c_ThumbWidth - 1) / Math.Max(l_Definition.MaxX - l_Definition.MinX, 1e-6);
            var l_Image = new Image(c_ThumbWidth, 1 + (int)((l_Definition.MaxY - l_Definition.MinY) * l_Scale));
            for (long i = 0; i < l_Definition.TotalPoints; i++)
            {
                long l_At = (long)l_Definition.PointsOffset + i * c_PointBytes;
                var l_Point = ReadVector(l_Data, l_At);
                l_Image.Splat((int)((l_Point.X - l_Definition.MinX) * l_Scale), (int)((l_Definition.MaxY - l_Point.Y) * l_Scale), 2, -l_Point.Z, l_Data, l_At + 12);
            }
            return Results.File(l_Image.ToBmp(), "image/bmp");
        });

        // the blob storage: "{end point}/{file id}/{blob}?{SAS}", with HTTP Range
        app.MapGet("/blob/pointclouds/{fileId:guid}/{**blob}", (Guid fileId, string blob, string se, string sig) =>
        {
            if (!long.TryParse(se, out long l_Expiry) || l_Expiry < DateTimeOffset.UtcNow.ToUnixTimeSeconds() || sig != Sign(l_Key, fileId, l_Expiry))
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            string l_File = Path.Combine(l_BlobPath, fileId.ToString(), blob);
            return File.Exists(l_File)
                ? Results.File(l_File, blob.EndsWith(".bmp") ? "image/bmp" : "application/octet-stream", enableRangeProcessing: true)
                : Results.NotFound();
        });
    }

    private static string Sign(byte[] key, Guid fileId, long expiry)
    {
        return Convert.ToHexString(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes($"{fileId}:{expiry}")));
    }
    #endregion


    #region Data file...

    public static AICDefinition ReadDefinition(byte[] data)
    {
        int l_ScanCount = BitConverter.ToInt32(data, 0);
        long l_Offset = 4 + (long)l_ScanCount * c_ScanBytes;
        var l_Definition = new AICDefinition
        {
            PointsOffset = (ulong)l_Offset,
            PointsLength = (ulong)(data.LongLength - l_Offset),
            TotalPoints = (data.LongLength - l_Offset) / c_PointBytes,
            MinX = double.MaxValue, MinY = double.MaxValue, MinZ = double.MaxValue,
            MaxX = double.MinValue, MaxY = double.MinValue, MaxZ = double.MinValue,
            Scans = Enumerable.Range(0, l_ScanCount).Select(fun =>
            {
                int l_At = 4 + fun * c_ScanBytes;
                var l_Translation = ReadVector(data, l_At);
                return new Scan
                {
                    Index = fun,
                    TranslationX = l_Translation.X, TranslationY = l_Translation.Y, TranslationZ = l_Translation.Z,
                    RotationX = BitConverter.ToSingle(data, l_At + 12), RotationY = BitConverter.ToSingle(data, l_At + 16),
                    RotationZ = BitConverter.ToSingle(data, l_At + 20), RotationW = BitConverter.ToSingle(data, l_At + 24)
                };
            }).ToList()
        };
        for (long i = 0; i < l_Definition.TotalPoints; i++)
        {
            var l_Point = ReadVector(data, l_Offset + i * c_PointBytes);
            l_Definition.MinX = Math.Min(l_Definition.MinX, l_Point.X);
            l_Definition.MinY = Math.Min(l_Definition.MinY, l_Point.Y);
            l_Definition.MinZ = Math.Min(l_Definition.MinZ, l_Point.Z);
            l_Definition.MaxX = Math.Max(l_Definition.MaxX, l_Point.X);
            l_Definition.MaxY = Math.Max(l_Definition.MaxY, l_Point.Y);
            l_Definition.MaxZ = Math.Max(l_Definition.MaxZ, l_Point.Z);
        }
        return l_Definition;
    }

    private static Vector3 ReadVector(byte[] data, long at)
    {
        return new Vector3(BitConverter.ToSingle(data, (int)at), BitConverter.ToSingle(data, (int)at + 4), BitConverter.ToSingle(data, (int)at + 8));
    }

    /// <summary>
    /// the sample: a 10 x 8 m room, 3 m high, tiled floor, coloured walls, three boxes; scans in two places (the second turned 90°)
    /// </summary>
    private static void WriteSample(string folder)
    {
        if (File.Exists(Path.Combine(folder, c_CloudFile)))
        {
            return;
        }
        var l_Random = new Random(6);
        using var l_Points = new MemoryStream();
        void Add(float x, float y, float z, int r, int g, int b)
        {
            int l_Shade = l_Random.Next(-12, 12);
            l_Points.Write(BitConverter.GetBytes(x));
            l_Points.Write(BitConverter.GetBytes(y));
            l_Points.Write(BitConverter.GetBytes(z));
            l_Points.Write([(byte)Math.Clamp(r + l_Shade, 0, 255), (byte)Math.Clamp(g + l_Shade, 0, 255), (byte)Math.Clamp(b + l_Shade, 0, 255)]);
        }
        float Next(float size) => (float)l_Random.NextDouble() * size;

        for (int i = 0; i < 20000; i++)
        {
            float l_X = Next(10), l_Y = Next(8);
            int l_Gray = ((int)l_X + (int)l_Y) % 2 == 0 ? 170 : 110;
            Add(l_X, l_Y, 0, l_Gray, l_Gray, l_Gray);
        }
        for (int i = 0; i < 6000; i++)
        {
            Add(Next(10), 0, Next(3), 222, 200, 160);
            Add(Next(10), 8, Next(3), 150, 190, 230);
            Add(0, Next(8), Next(3), 170, 215, 160);
            Add(10, Next(8), Next(3), 230, 150, 140);
        }
        (Vector3 Min, Vector3 Size, int R, int G, int B)[] l_Boxes =
            [(new(1, 1, 0), new(1.2f, 0.8f, 0.9f), 200, 60, 60), (new(4.5f, 6, 0), new(2, 1, 0.75f), 60, 90, 200), (new(8, 2.5f, 0), new(0.6f, 0.6f, 2), 240, 200, 40)];
        foreach (var l_Box in l_Boxes)
        {
            for (int i = 0; i < 3000; i++)
            {
                var l_Point = l_Box.Min + new Vector3(Next(l_Box.Size.X), Next(l_Box.Size.Y), Next(l_Box.Size.Z));
                switch (l_Random.Next(5))
                {
                    case 0: l_Point.X = l_Box.Min.X; break;
                    case 1: l_Point.X = l_Box.Min.X + l_Box.Size.X; break;
                    case 2: l_Point.Y = l_Box.Min.Y; break;
                    case 3: l_Point.Y = l_Box.Min.Y + l_Box.Size.Y; break;
                    default: l_Point.Z = l_Box.Min.Z + l_Box.Size.Z; break;
                }
                Add(l_Point.X, l_Point.Y, l_Point.Z, l_Box.R, l_Box.G, l_Box.B);
            }
        }

        (Vector3 Translation, Quaternion Rotation)[] l_Scans =
            [(new(3, 4, 1.5f), Quaternion.Identity), (new(7, 4, 1.5f), Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathF.PI / 2))];
        using var l_File = new MemoryStream();
        l_File.Write(BitConverter.GetBytes(l_Scans.Length));
        foreach (var l_Scan in l_Scans)
        {
            foreach (float l_Value in new[] { l_Scan.Translation.X, l_Scan.Translation.Y, l_Scan.Translation.Z, l_Scan.Rotation.X, l_Scan.Rotation.Y, l_Scan.Rotation.Z, l_Scan.Rotation.W })
            {
                l_File.Write(BitConverter.GetBytes(l_Value));
            }
        }
        l_File.Write(l_Points.ToArray());
        byte[] l_Data = l_File.ToArray();

        Directory.CreateDirectory(Path.Combine(folder, "pano"));
        for (int i = 0; i < l_Scans.Length; i++)
        {
            File.WriteAllBytes(Path.Combine(folder, "pano", $"{i}.bmp"), RenderPano(l_Data, 4 + l_Scans.Length * c_ScanBytes, l_Scans[i].Translation, l_Scans[i].Rotation));
        }
        File.WriteAllBytes(Path.Combine(folder, c_CloudFile), l_Data);
    }

    /// <summary>
    /// the panorama at a scan: the scene direction (x, z, -y) of each point in the scan's frame, mapped as three's SphereGeometry
    /// maps its texture (column = atan2(z, -x) / 2π, row = acos(y) / π)
    /// </summary>
    private static byte[] RenderPano(byte[] data, long offset, Vector3 translation, Quaternion rotation)
    {
        var l_Image = new Image(c_PanoWidth, c_PanoWidth / 2);
        var l_Inverse = Quaternion.Inverse(rotation);
        for (long l_At = offset; l_At < data.LongLength; l_At += c_PointBytes)
        {
            var l_Direction = Vector3.Transform(ReadVector(data, l_At) - translation, l_Inverse);
            float l_Distance = l_Direction.Length();
            l_Direction /= l_Distance;
            double l_Phi = Math.Atan2(-l_Direction.Y, -l_Direction.X);
            int l_Column = (int)((l_Phi < 0 ? l_Phi + 2 * Math.PI : l_Phi) / (2 * Math.PI) * c_PanoWidth);
            int l_Row = (int)(Math.Acos(Math.Clamp(l_Direction.Z, -1, 1)) / Math.PI * c_PanoWidth / 2);
            l_Image.Splat(l_Column, l_Row, Math.Clamp((int)(16 / l_Distance), 1, 16), l_Distance, data, l_At + 12);
        }
        return l_Image.ToBmp();
    }

    /// <summary>
    /// an RGB image with a depth a pixel: the nearest splat wins
    /// </summary>
    private class Image(int width, int height)
    {
        private readonly byte[] m_Pixels = Enumerable.Repeat(new byte[] { 46, 38, 32 }, width * height).SelectMany(fun => fun).ToArray();
        private readonly float[] m_Depth = Enumerable.Repeat(float.MaxValue, width * height).ToArray();

        public void Splat(int x, int y, int size, float depth, byte[] rgb, long at)
        {
            for (int l_Y = Math.Max(0, y - size / 2); l_Y < Math.Min(height, y - size / 2 + size); l_Y++)
            {
                for (int l_X = Math.Max(0, x - size / 2); l_X < Math.Min(width, x - size / 2 + size); l_X++)
                {
                    int l_Index = l_Y * width + l_X;
                    if (depth < m_Depth[l_Index])
                    {
                        m_Depth[l_Index] = depth;
                        m_Pixels[l_Index * 3] = rgb[at + 2];
                        m_Pixels[l_Index * 3 + 1] = rgb[at + 1];
                        m_Pixels[l_Index * 3 + 2] = rgb[at];
                    }
                }
            }
        }

        /// <summary>
        /// a 24-bit top-down BMP (blue, green, red; rows padded to 4 bytes)
        /// </summary>
        public byte[] ToBmp()
        {
            int l_Row = (width * 3 + 3) & ~3;
            using var l_Bmp = new MemoryStream();
            using var l_Writer = new BinaryWriter(l_Bmp);
            l_Writer.Write("BM"u8);
            l_Writer.Write(54 + l_Row * height);
            l_Writer.Write(0);
            l_Writer.Write(54);
            l_Writer.Write(40);
            l_Writer.Write(width);
            l_Writer.Write(-height);
            l_Writer.Write((short)1);
            l_Writer.Write((short)24);
            l_Writer.Write(new byte[24]);
            for (int l_Y = 0; l_Y < height; l_Y++)
            {
                l_Writer.Write(m_Pixels, l_Y * width * 3, width * 3);
                l_Writer.Write(new byte[l_Row - width * 3]);
            }
            l_Writer.Flush();
            return l_Bmp.ToArray();
        }
    }
    #endregion
}
