/*
 * Carries one transaction result: type, unique number, response code and text, and WiFi endpoint
 * as strings, plus nested card, QR and settlement results that stay null unless set.
 */
using System.IO.Ports;
using System.Management;
using System.Net.Sockets;
using WebSocketSharp;

namespace bravador
{
    public class ResponseMessage
    {
        public string tranType { get; set; }
        public string uniqueTranNumber { get; set; }
        public string responseCode { get; set; }
        public string responseMessage { get; set; }
        public CardResponse cardResponse { get; set; }
        public QRResponse qrResponse { get; set; }
        public SettlementResponse settlementResponse { get; set; }
        public string wifiIP { get; set; }
        public string wifiPort { get; set; }
    }
}
