// Stand-in for the GameSparks SDK (GameSparks.Core, GameSparks.Api.Requests, GameSparks.Api.Responses):
// only the requests, responses and data members the game calls. Requests are answered by the local
// server in LocalServer.cs; each answer reaches its callback on the next frame, as a network answer would.
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Responses;

namespace GameSparks.Core
{
    public static class GS
    {
        /// <summary>The local server is always there.</summary>
        public static bool Available { get; private set; }
        public static event Action<bool> GameSparksAvailable;

        static readonly List<(int frame, Action action)> queue = new List<(int, Action)>();

        static GS()
        {
            Engine.FrameHooks += Step;
            Engine.ResetHooks += Reset;
            Reset();
        }

        static void Reset()
        {
            queue.Clear();
            GameSparksAvailable = null;
            LocalServer.Reset();
            Available = true;
        }

        /// <summary>Runs the action at the frame hook of the frame after this one.</summary>
        internal static void NextFrame(Action action) => queue.Add((Engine.frameCount, action));

        static void Step()
        {
            var due = queue.FindAll(q => q.frame < Engine.frameCount);
            queue.RemoveRange(0, due.Count);
            foreach (var q in due) q.action();
        }
    }

    public class GSData
    {
        public GSData(IDictionary<string, object> data) { BaseData = data; }

        public IDictionary<string, object> BaseData { get; }

        public bool ContainsKey(string name) => BaseData.ContainsKey(name);

        object Get(string name) => BaseData.TryGetValue(name, out var value) ? value : null;

        public string GetString(string name) => Get(name) as string;

        public int? GetInt(string name) => Get(name) is object v && !(v is string) ? Convert.ToInt32(v) : (int?)null;

        public long? GetLong(string name) => Get(name) is object v && !(v is string) ? Convert.ToInt64(v) : (long?)null;

        public bool? GetBoolean(string name) => Get(name) as bool?;

        public List<string> GetStringList(string name) =>
            Get(name) is List<object> list ? list.ConvertAll(o => o?.ToString()) : null;

        internal GSData GetGSData(string name) =>
            Get(name) is IDictionary<string, object> d ? new GSData(d) : null;

        internal string JSON => Json.Write(BaseData);
    }

    public class GSRequestData : GSData
    {
        public GSRequestData(Dictionary<string, object> data) : base(data) { }
    }

    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse>
    {
        protected readonly Dictionary<string, object> data = new Dictionary<string, object>();

        protected TRequest Set(string key, object value)
        {
            data[key] = value;
            return (TRequest)this;
        }

        protected abstract TResponse Wrap(GSData response);

        public void Send(Action<TResponse> callback) => Send(callback, callback);

        public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback, int timeoutSeconds) =>
            Send(successCallback, errorCallback);

        public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
        {
            var answer = new GSData(LocalServer.Handle(typeof(TRequest).Name, data));
            var response = Wrap(answer);
            var callback = answer.ContainsKey("error") ? errorCallback : successCallback;
            GS.NextFrame(() => callback?.Invoke(response));
        }
    }

    public class GSTypedResponse
    {
        protected readonly GSData response;

        public GSTypedResponse(GSData response) { this.response = response; }

        public bool HasErrors => response.ContainsKey("error");
        public GSData ScriptData => response.GetGSData("scriptData");
        public string JSONString => response.JSON;
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Core;

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        protected override AuthenticationResponse Wrap(GSData response) => new AuthenticationResponse(response);
    }

    public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
    {
        public GooglePlayConnectRequest SetCode(string code) => Set("code", code);
        public GooglePlayConnectRequest SetRedirectUri(string redirectUri) => Set("redirectUri", redirectUri);
        public GooglePlayConnectRequest SetDisplayName(string displayName) => Set("displayName", displayName);
        public GooglePlayConnectRequest SetSwitchIfPossible(bool switchIfPossible) => Set("switchIfPossible", switchIfPossible);
        protected override AuthenticationResponse Wrap(GSData response) => new AuthenticationResponse(response);
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest SetEventKey(string eventKey) => Set("eventKey", eventKey);
        public LogEventRequest SetEventAttribute(string key, string value) => Set(key, value);
        protected override LogEventResponse Wrap(GSData response) => new LogEventResponse(response);
    }

    public class AnalyticsRequest : GSTypedRequest<AnalyticsRequest, AnalyticsResponse>
    {
        public AnalyticsRequest SetKey(string key) => Set("key", key);
        public AnalyticsRequest SetData(GSRequestData data) => Set("data", data.BaseData);
        protected override AnalyticsResponse Wrap(GSData response) => new AnalyticsResponse(response);
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        protected override AccountDetailsResponse Wrap(GSData response) => new AccountDetailsResponse(response);
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest SetCurrencyShortCode(string currencyShortCode) => Set("currencyShortCode", currencyShortCode);
        public BuyVirtualGoodsRequest SetQuantity(long quantity) => Set("quantity", quantity);
        public BuyVirtualGoodsRequest SetShortCode(string shortCode) => Set("shortCode", shortCode);
        protected override BuyVirtualGoodResponse Wrap(GSData response) => new BuyVirtualGoodResponse(response);
    }

    public class ConsumeVirtualGoodRequest : GSTypedRequest<ConsumeVirtualGoodRequest, ConsumeVirtualGoodResponse>
    {
        public ConsumeVirtualGoodRequest SetQuantity(long quantity) => Set("quantity", quantity);
        public ConsumeVirtualGoodRequest SetShortCode(string shortCode) => Set("shortCode", shortCode);
        protected override ConsumeVirtualGoodResponse Wrap(GSData response) => new ConsumeVirtualGoodResponse(response);
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest SetSignature(string signature) => Set("signature", signature);
        public GooglePlayBuyGoodsRequest SetSignedData(string signedData) => Set("signedData", signedData);
        protected override BuyVirtualGoodResponse Wrap(GSData response) => new BuyVirtualGoodResponse(response);
    }
}

namespace GameSparks.Api.Responses
{
    using GameSparks.Core;

    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData response) : base(response) { }
        public string UserId => response.GetString("userId");
    }

    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData response) : base(response) { }
    }

    public class AnalyticsResponse : GSTypedResponse
    {
        public AnalyticsResponse(GSData response) : base(response) { }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData response) : base(response) { }
        public string UserId => response.GetString("userId");
        public GSData Currencies => response.GetGSData("currencies");
        public GSData VirtualGoods => response.GetGSData("virtualGoods");
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public BuyVirtualGoodResponse(GSData response) : base(response) { }

        public List<_Boughtitem> BoughtItems =>
            response.BaseData.TryGetValue("boughtItems", out var items) && items is List<object> list
                ? list.ConvertAll(i => new _Boughtitem(new GSData((IDictionary<string, object>)i)))
                : new List<_Boughtitem>();

        public class _Boughtitem
        {
            readonly GSData item;
            public _Boughtitem(GSData item) { this.item = item; }
            public string ShortCode => item.GetString("shortCode");
        }
    }

    public class ConsumeVirtualGoodResponse : GSTypedResponse
    {
        public ConsumeVirtualGoodResponse(GSData response) : base(response) { }
    }
}
