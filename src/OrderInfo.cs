using UnityEngine;

namespace GK2DayPlanner {
// Заказы горожан как они есть, без календарных часов игры.
internal sealed class OrderInfo {
    /// <summary>
    /// Index of this order in Town.OrdersProgress, used to match the order back to its progress
    /// entry.
    /// </summary>
    public int Slot;             // где лежит в Town.OrdersProgress
    public string VendorId;
    public string VendorName;
    public Sprite Portrait;
    public string ItemId;
    public int Need;
    public int Delivered;        // уже зачтено (Town.OrdersProgress)
    public int OnPallets;        // сейчас на поддонах
    /// <summary>
    /// Urgent orders count only what is on the pallets at one time; earlier counted deliveries do
    /// not add up for them.
    /// </summary>
    public bool Urgent;          // OrderTimeLimit > 0, всё сразу
    public bool Finished;        // ждёт сдачи у доски
    public int Reward;

    /// <summary>
    /// Items counted toward Need. A finished order is reported as full. An urgent order counts only
    /// OnPallets. Otherwise counted and pallet items add up: Need 10, Delivered 6, OnPallets 3
    /// gives 7 for urgent and 9 for non-urgent. The value can exceed Need when more is placed than
    /// required.
    /// </summary>
    public int Progress { get { return Finished ? Need : (Urgent ? OnPallets : Delivered + OnPallets); } }
    /// <summary>
    /// True once enough is counted or placed, even before the night count has happened.
    /// </summary>
    public bool Done { get { return Finished || Progress >= Need; } }
    /// <summary>
    /// Enough is on hand but the order is not yet marked finished; true until the count turns it
    /// into Finished.
    /// </summary>
    public bool WaitingForCount { get { return !Finished && Progress >= Need; } }
    /// <summary>
    /// Clamped at zero so overfilled pallets never give a negative remainder; with Need 10 and
    /// Progress 12 this is 0.
    /// </summary>
    public int Left { get { return Mathf.Max(0, Need - Progress); } }
}

}
