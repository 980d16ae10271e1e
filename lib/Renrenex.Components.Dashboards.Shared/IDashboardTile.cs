/*
 * Lets the dashboard components and DashboardTileJsonConverter handle every kind of tile through
 * one type. The record members (Id, Created, CreatedBy, Modified, ModifiedBy) must come from
 * whatever the implementing class inherits. Rectangle has only a getter, so an implementation
 * derives it.
 */
using System.ComponentModel;
using System.Drawing;

namespace Renrenex.Components.Dashboards.Shared;

/// <summary>
/// A tile on a dashboard, as the dashboard components see it.
/// </summary>
public interface IDashboardTile : INotifyPropertyChanged
{
    int Id { get; set; }
    DateTime Created { get; set; }
    string CreatedBy { get; set; }
    DateTime Modified { get; set; }
    string ModifiedBy { get; set; }

    Dashboard Dashboard { get; set; }
    string TileType { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    string AdditonalClasses { get; set; }
    int Left { get; set; }
    int Top { get; set; }
    int Width { get; set; }
    int Height { get; set; }
    bool? CanResize { get; set; }
    float PushLeft { get; set; }
    float PushTop { get; set; }
    Rectangle Rectangle { get; }
}
