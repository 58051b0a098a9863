/*
 * Serializable pairing of active and disabled sprites with the tasks that display them.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.TaskManagement;
using UnityEngine;

[Serializable]
public class TaskIcon
{
    public Sprite ActiveIcon;
    public Sprite DisableIcon;
    public List<Task> Tasks;
}
