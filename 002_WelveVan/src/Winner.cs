/*
 * Plain data record for one winner: ids, names, level, tickets, prize, blurb, draw time, and image
 * and flag sprites with their location strings.
 */
using UnityEngine;
using System;

public class Winner {
    public int WinnerType;
    public string WinnerUserId;
    public string WinnerId;
    public int NumLikes;
    public string Level;
    public long Tickets;
    public long Prize;
    public string Blurb;
    public string ImageLocation;
    public string FBImageLocation;
    public DateTime DrawTime;
    public Sprite Picture;
    public Sprite Flag;
    public string FirstName;
    public string LastName;
    public string FlagLocation;
}
