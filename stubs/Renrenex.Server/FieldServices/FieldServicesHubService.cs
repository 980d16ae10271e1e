// Stand-in for the field-services backend (not part of this program, see README): the "FieldServices" SignalSync
// service over in-memory scanners, icon tags, site plans and the graphics placed on them. Each change is told to the
// caller's other connections.
using System.Numerics;
using Microsoft.AspNetCore.SignalR;
using SolleNex.AccuView.Shared.Shared;
using Renrenex.Server.SignalSync;
using SolleNex.AccuView.Shared.Shared.Graphics;

namespace Renrenex.Server.FieldServices;

public static class FieldServicesStore
{
    public static readonly List<Scanner> Scanners = [new() { Id = "scanner-1", Name = "Scanner 1", ColorString = "violet", NextIndex = 1 }, new() { Id = "scanner-2", Name = "Scanner 2", ColorString = "gold", NextIndex = 1 }];
    public static readonly List<IconTag> IconTags = [new() { Name = "door", FileId = "icon-door.png" }, new() { Name = "stairs", FileId = "icon-stairs.png" }];
    public static readonly List<SitePlan> SitePlans = [new() { Id = "1", FileId = "siteplan-1.png", IconScale = 1f, Project = new() { Id = "24001", Name = "24001-Tower" }, Created = DateTime.UtcNow, CreatedBy = "seed", Modified = DateTime.UtcNow, ModifiedBy = "seed" }];
    public static readonly List<Graphic> Graphics = new();

    public static SitePlan GetSitePlan(string projectId, string sitePlanId) => SitePlans.FirstOrDefault(fun => fun.Id == sitePlanId && fun.Project.Id == projectId);

    public static List<T> GetGraphics<T>(string sitePlanId) where T : Graphic
    {
        lock (Graphics)
            return Graphics.OfType<T>().Where(fun => fun.ParentId == sitePlanId).ToList();
    }
}

public class FieldServicesHubService : SignalSyncHubService
{
    #region Scanners, icon tags, site plans
    public Task<List<Scanner>> GetScanners() => Task.FromResult(FieldServicesStore.Scanners);

    public Task<List<IconTag>> GetIconTags() => Task.FromResult(FieldServicesStore.IconTags);

    public Task<SitePlan> GetScanMap(string projectId, string scanMapId) => Task.FromResult(FieldServicesStore.GetSitePlan(projectId, scanMapId));

    public async Task<bool> UpdateScanMap(SitePlan scanMap)
    {
        SitePlan l_SitePlan = FieldServicesStore.SitePlans.FirstOrDefault(fun => fun.Id == scanMap.Id);
        if (l_SitePlan == null)
            return false;

        l_SitePlan.IconScale = scanMap.IconScale;
        l_SitePlan.IconTagScale = scanMap.IconTagScale;
        l_SitePlan.Modified = DateTime.UtcNow;
        l_SitePlan.ModifiedBy = User?.Identity?.Name;
        await Clients.Others.SendAsync("ScanMapUpdated", l_SitePlan);
        return true;
    }
    #endregion

    #region Graphics
    public Task<List<ScannerTagGraphic>> GetScannerTags(string projectId, string sitePlanId) => Task.FromResult(FieldServicesStore.GetGraphics<ScannerTagGraphic>(sitePlanId));

    public Task<List<IconTagGraphic>> GetIconTagGraphics(string projectId, string sitePlanId) => Task.FromResult(FieldServicesStore.GetGraphics<IconTagGraphic>(sitePlanId));

    public Task<ScannerTagGraphic> CreateScannerTag(ScannerTagGraphic scannerTag) => Create(scannerTag, "ScannerTagCreated");

    public Task<IconTagGraphic> CreateIconTag(IconTagGraphic iconTag) => Create(iconTag, "IconTagCreated");

    public Task<RectangleGraphic> CreateRectangle(RectangleGraphic rectangle) => Create(rectangle, "RectangleCreated");

    public Task<bool> UpdateScannerTag(string parentId, string id, float? x, float? y, bool? isMarker, bool? isBadScan, bool? isPackageStart, bool? isAboveCeiling, float? scale, int? index, string additionalInfo) =>
        Update<ScannerTagGraphic>(parentId, id, x, y, scale, "ScannerTagUpdated", fun =>
        {
            fun.HasMarker = isMarker ?? fun.HasMarker;
            fun.IsBadScan = isBadScan ?? fun.IsBadScan;
            fun.IsPackageStart = isPackageStart ?? fun.IsPackageStart;
            fun.IsAboveCeiling = isAboveCeiling ?? fun.IsAboveCeiling;
            fun.Index = index ?? fun.Index;
            fun.AdditionInfo = additionalInfo ?? fun.AdditionInfo;
        });

    public Task<bool> UpdateIconTag(string parentId, string id, float? x, float? y, float? scale, string additionalInfo) =>
        Update<IconTagGraphic>(parentId, id, x, y, scale, "IconTagUpdated", fun => fun.AdditionalInfo = additionalInfo ?? fun.AdditionalInfo);

    public Task<bool> UpdateRectangle(string parentId, string id, float? x, float? y, float? width, float? height, float? transparency, string color, string additionalInfo) =>
        Update<RectangleGraphic>(parentId, id, x, y, null, "RectangleUpdated", fun =>
        {
            fun.Width = width ?? fun.Width;
            fun.Height = height ?? fun.Height;
            fun.Transparency = transparency ?? fun.Transparency;
            fun.ColorString = color ?? fun.ColorString;
            fun.AdditionalInfo = additionalInfo ?? fun.AdditionalInfo;
        });

    public Task<bool> DeleteScannerTag(string parentId, string id) => Delete<ScannerTagGraphic>(parentId, id, "ScannerTagDeleted");

    public Task<bool> DeleteIconTag(string parentId, string id) => Delete<IconTagGraphic>(parentId, id, "IconTagDeleted");

    public Task<bool> DeleteRectangle(string parentId, string id) => Delete<RectangleGraphic>(parentId, id, "RectangleDeleted");

    private async Task<T> Create<T>(T graphic, string eventName) where T : Graphic
    {
        if (FieldServicesStore.SitePlans.All(fun => fun.Id != graphic.ParentId))
            return null;

        graphic.Id = Guid.NewGuid().ToString();
        graphic.Created = graphic.Modified = DateTime.UtcNow;
        graphic.CreatedBy = graphic.ModifiedBy = User?.Identity?.Name;
        lock (FieldServicesStore.Graphics)
            FieldServicesStore.Graphics.Add(graphic);
        await Clients.Others.SendAsync(eventName, graphic);
        return graphic;
    }

    private async Task<bool> Update<T>(string parentId, string id, float? x, float? y, float? scale, string eventName, Action<T> update) where T : Graphic
    {
        T l_Graphic;
        lock (FieldServicesStore.Graphics)
        {
            l_Graphic = FieldServicesStore.Graphics.OfType<T>().FirstOrDefault(fun => fun.Id == id && fun.ParentId == parentId);
            if (l_Graphic == null)
                return false;

            l_Graphic.Location = new Vector2(x ?? l_Graphic.Location.X, y ?? l_Graphic.Location.Y);
            l_Graphic.Scale = scale ?? l_Graphic.Scale;
            update(l_Graphic);
            l_Graphic.Modified = DateTime.UtcNow;
            l_Graphic.ModifiedBy = User?.Identity?.Name;
        }
        await Clients.Others.SendAsync(eventName, l_Graphic);
        return true;
    }

    private async Task<bool> Delete<T>(string parentId, string id, string eventName) where T : Graphic
    {
        T l_Graphic;
        lock (FieldServicesStore.Graphics)
        {
            l_Graphic = FieldServicesStore.Graphics.OfType<T>().FirstOrDefault(fun => fun.Id == id && fun.ParentId == parentId);
            if (l_Graphic == null || !FieldServicesStore.Graphics.Remove(l_Graphic))
                return false;
        }
        await Clients.Others.SendAsync(eventName, l_Graphic);
        return true;
    }
    #endregion
}
