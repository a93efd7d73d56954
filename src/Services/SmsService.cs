using Android.Content;
using Android.Database;
using Android.Net;
using FenroRo.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SharedModels;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;

namespace FenroRo.Services
{
    public class SmsService : ISmsService
    {

        public SmsService()
        {
            
        }
        public async Task<PermissionStatus> CheckAndRequestSMSPermission()
        {
            PermissionStatus permissionStatus = await Permissions.CheckStatusAsync<Permissions.Sms>();
            if (permissionStatus == PermissionStatus.Granted)
                return permissionStatus;
            //Sms permission is not required on iOS
            if (permissionStatus == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
                return permissionStatus;
            if (Permissions.ShouldShowRationale<Permissions.Sms>())
            {
                await Shell.Current.DisplayAlert("Required", "Sms permission is required!!!! \n Kindly allow the app the access messages.", "OK");
            }

            permissionStatus = await Permissions.RequestAsync<Permissions.Sms>();

            return permissionStatus;
        }
        public async void ReadEvnoRaSmes()
        {
            var status = await CheckAndRequestSMSPermission();
            if (status.Equals(PermissionStatus.Granted))
            {
                var itemlist = new List<string>();
                string smsPath = "content://sms/inbox";
                string[] reqCols = new string[] { "_id", "thread_id", "address", "person", "date", "body", "type" };

                Android.Net.Uri uri = Android.Net.Uri.Parse(smsPath);
                using ICursor cursor = Platform.CurrentActivity.ContentResolver.Query(uri, reqCols, null, null, null);

                if (cursor.MoveToFirst())            // must check the result to prevent exception
                {
                    do
                    {
                        string _id = cursor.GetString(cursor.GetColumnIndex(reqCols[0]));
                        string threadId = cursor.GetString(cursor.GetColumnIndex(reqCols[1]));
                        string person = cursor.GetString(cursor.GetColumnIndex(reqCols[3]));
                        string address = cursor.GetString(cursor.GetColumnIndex(reqCols[2]));
                        string date = cursor.GetString(cursor.GetColumnIndex(reqCols[4]));
                        string body = cursor.GetString(cursor.GetColumnIndex(reqCols[5]));
                        string type = cursor.GetString(cursor.GetColumnIndex(reqCols[6]));
                        if (address.ToUpper() == "SOLTAVIA")
                        {
                            itemlist.Add(_id + "," + threadId + "," + address + "," + person + "," + date + "<" + body + "]>" + type);
                        }


                    }
                    while (cursor.MoveToNext());

                }
                foreach (var item in itemlist)
                {

                    SendSms(item);
                }
            }
        }
        

       
        public async Task<List<DetailedTransactionDto>> ReadMpesaSmes(string paybill, string userid, int TimetoSync)
        {
            var missedTransactionDto = new List<DetailedTransactionDto>();
            var transactionRequestDtos = new List<TransactionRequestDto>();
            var status = await CheckAndRequestSMSPermission();
            if (status.Equals(PermissionStatus.Granted))
            {
                var itemlist = new List<string>();
                string smsPath = "content://sms/inbox";
                string[] reqCols = new string[] { "_id", "thread_id", "address", "person", "date", "body", "type" };

                Android.Net.Uri uri = Android.Net.Uri.Parse(smsPath);
                using ICursor cursor = Platform.CurrentActivity.ContentResolver.Query(uri, reqCols, null, null, null);

                if (cursor.MoveToFirst())            // must check the result to prevent exception
                {
                    do
                    {
                        string _id = cursor.GetString(cursor.GetColumnIndex(reqCols[0]));
                        string threadId = cursor.GetString(cursor.GetColumnIndex(reqCols[1]));
                        string address = cursor.GetString(cursor.GetColumnIndex(reqCols[2]));
                        string person = cursor.GetString(cursor.GetColumnIndex(reqCols[3]));
                        string date = cursor.GetString(cursor.GetColumnIndex(reqCols[4]));
                        string body = cursor.GetString(cursor.GetColumnIndex(reqCols[5]));
                        string type = cursor.GetString(cursor.GetColumnIndex(reqCols[6]));
                        if (address.ToUpper() == "MPESA")
                        {
                            itemlist.Add(address + " " + body + ">" + date);
                        }


                    }
                    while (cursor.MoveToNext());

                }
                foreach (var item in itemlist)
                {

                    if (item.Contains("Account Number"))
                    {
                        try
                        {


                            var dateItem = item.Substring(item.IndexOf("on ")).Replace("on ", "");
                            var dateText = dateItem.Substring(0, dateItem.IndexOf("Ksh")).Replace("Ksh", "");
                            dateText = dateText.Replace("at ", "").Trim();
                            string[] formats = { "dd/MM/yy h:mm tt", "dd/M/yy h:mm tt", "d/M/yy h:mm tt", "d/MM/yy h:mm tt" };
                            DateTime DateTransServed;
                            DateTime.TryParseExact(dateText, formats, System.Globalization.CultureInfo.InvariantCulture,
                               System.Globalization.DateTimeStyles.None, out DateTransServed);
                            if ((DateTime.Now < DateTransServed.AddHours(TimetoSync)))
                            {
                                string RawTransactionMpesa = item.Substring(6, item.IndexOf("New Utility")).Replace("New Utility", "").Trim();
                                var Receipt = RawTransactionMpesa.Substring(0, RawTransactionMpesa.IndexOf("Confirmed")).Trim();
                                string MpesaAmount = RawTransactionMpesa.Substring(RawTransactionMpesa.IndexOf("Ksh")).Replace("Ksh", "");
                                MpesaAmount = MpesaAmount.Substring(0, MpesaAmount.IndexOf("received")).Trim();
                                string Name = RawTransactionMpesa.Substring(RawTransactionMpesa.IndexOf("from")).Replace("from", "");
                                Name = Name.Substring(0, Name.IndexOf('.'));
                                var MpesaName = Regex.Replace(Name, @"[\d-]", string.Empty);
                                var MpesaPhone = Regex.Replace(Name, @"[^\d]", "");
                                string MpesaAccount = RawTransactionMpesa.Substring(RawTransactionMpesa.IndexOf("Number")).Replace("Number", "").Trim();
                                MpesaAccount = MpesaAccount.Substring(0, MpesaAccount.IndexOf("New")).Replace("New", "").Trim();
                                var TransactionRequestDto = new TransactionRequestDto();
                                TransactionRequestDto.Mref = Receipt;
                                TransactionRequestDto.MNumber = MpesaPhone;
                                TransactionRequestDto.MName = MpesaName;
                                TransactionRequestDto.AccountNumber = MpesaAccount;
                                TransactionRequestDto.Amount = Convert.ToDecimal(MpesaAmount);
                                TransactionRequestDto.IntOn = DateTime.Now;
                                TransactionRequestDto.Mpaybillno = paybill;
                                TransactionRequestDto.UserId = userid;
                                transactionRequestDtos.Add(TransactionRequestDto);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                   
                }
                missedTransactionDto = await TransactionsSync(transactionRequestDtos);
            }
            return missedTransactionDto;
        }
        public async Task<List<DetailedTransactionDto>> ReadAirtelMoneySmes(string userid, int TimetoSync)
        {
            var missedTransactionDto = new List<DetailedTransactionDto>();
            var transactionRequestDtos = new List<TransactionRequestDto>();
            var status = await CheckAndRequestSMSPermission();
            if (status.Equals(PermissionStatus.Granted))
            {
                var itemlist = new List<string>();
                string smsPath = "content://sms/inbox";
                string[] reqCols = new string[] { "_id", "thread_id", "address", "person", "date", "body", "type" };

                Android.Net.Uri uri = Android.Net.Uri.Parse(smsPath);
                using ICursor cursor = Platform.CurrentActivity.ContentResolver.Query(uri, reqCols, null, null, null);

                if (cursor.MoveToFirst())            // must check the result to prevent exception
                {
                    do
                    {
                        string _id = cursor.GetString(cursor.GetColumnIndex(reqCols[0]));
                        string threadId = cursor.GetString(cursor.GetColumnIndex(reqCols[1]));
                        string address = cursor.GetString(cursor.GetColumnIndex(reqCols[2]));
                        string person = cursor.GetString(cursor.GetColumnIndex(reqCols[3]));
                        string date = cursor.GetString(cursor.GetColumnIndex(reqCols[4]));
                        string body = cursor.GetString(cursor.GetColumnIndex(reqCols[5]));
                        string type = cursor.GetString(cursor.GetColumnIndex(reqCols[6]));
                        if (address == "airtelmoney")
                        {
                            itemlist.Add(address + " " + body + ">" + date);
                        }


                    }
                    while (cursor.MoveToNext());

                }
                foreach (var item in itemlist)
                {

                    if (item.Contains("Airtime top-up"))
                    {
                        try
                        {


                            var dateItem = item.Substring(item.IndexOf('>')).Replace(">", "");
                            var dateOffset = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(dateItem));
                            DateTime dateTimeItem = dateOffset.DateTime;
                            DateTime time24 = dateTimeItem.AddHours(3);
                            if ((DateTime.Now < time24.AddHours(2)))
                            {
                                string RawTransactionAirtel = item.Substring(12, item.IndexOf("Bonus Airtime")).Replace("Bonus Airtime", "").Trim();
                                var Receipt = RawTransactionAirtel.Substring(0, RawTransactionAirtel.IndexOf("Successful")).Trim();
                                string AirtelAmount = RawTransactionAirtel.Substring(RawTransactionAirtel.IndexOf("Ksh")).Replace("Ksh", "");
                                AirtelAmount = AirtelAmount.Substring(0, AirtelAmount.IndexOf(" to ")).Trim();
                                string AirtelAccount = RawTransactionAirtel.Substring(RawTransactionAirtel.IndexOf(" to ")).Replace(" to ", "");
                                AirtelAccount = AirtelAccount.Substring(0, AirtelAccount.IndexOf('.'));
                                var TransactionRequestDto = new TransactionRequestDto();
                                TransactionRequestDto.Mref = Receipt;
                                TransactionRequestDto.AccountNumber = AirtelAccount;
                                TransactionRequestDto.Amount = Convert.ToDecimal(AirtelAmount);
                                TransactionRequestDto.IntOn = time24;
                                transactionRequestDtos.Add(TransactionRequestDto);
                            }

                        }
                        catch (Exception)
                        {

                        }
                    }
                    

                }
                missedTransactionDto = await P2pTransactionsSync(transactionRequestDtos);
            }
            return missedTransactionDto;
        }
        private async void SendSms(string item)
        {
            item = Regex.Replace(item, @"\t|\n|\r", "");
            // Only a body with the "2u" text, then an "@" and a "%" after it, holds a message to forward.
            if (!Regex.IsMatch(item, "2u.*@.*%")) return;
            var start = item.Substring(item.IndexOf("2u"));
            string msgTrimEnd = start.Substring(0, start.IndexOf("@") - 1);
            string datetrim = item.Substring(item.IndexOf("@") + 1);
            DateTime.TryParse(datetrim.Substring(0, datetrim.IndexOf("%")), out var maildate);
            var dateMail = maildate.Date;
            if (dateMail == DateTime.Today)
            {
                var permission = await CheckAndRequestSMSPermission();


                if (Sms.Default.IsComposeSupported)
                {
                    string[] recipients = new[] { "5050" };
                    var messagetest = new SmsMessage(msgTrimEnd, recipients);

                    await Sms.Default.ComposeAsync(messagetest);
                }
            }
        }
        private async Task<List<DetailedTransactionDto>> TransactionsSync(List<TransactionRequestDto> transactionRequestDtos)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            var jsonString = JsonConvert.SerializeObject(transactionRequestDtos);
            var body = new StringContent(jsonString, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync($"/api/Transaction/TransactionsSync", body);
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<DetailedTransactionDto>>(response.Content.ReadAsStringAsync().Result);
        }
        private async Task<List<DetailedTransactionDto>> P2pTransactionsSync(List<TransactionRequestDto> transactionRequestDtos)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);

            var jsonString = JsonConvert.SerializeObject(transactionRequestDtos);
            var body = new StringContent(jsonString, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync($"/api/Transaction/P2pTransactionsSync", body);
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<DetailedTransactionDto>>(response.Content.ReadAsStringAsync().Result);
        }

        public async Task<ResponseManager> CompleteP2P(string mref)
        {
            using var client = new HttpClient();
            await App.CheckLoginStatus(client);
            using HttpResponseMessage response = await client.GetAsync($"/api/Transaction/CompleteP2PSync?mref="+ mref);
            response.EnsureSuccessStatusCode();

            var serviceResponse = JsonConvert.DeserializeObject<ResponseManager>(response.Content.ReadAsStringAsync().Result);

            return serviceResponse;
        }
        public async Task<string> GetUserId(string bearerToken)
        {
            var UserId = "";
            if(bearerToken != null)
            {
                var jwtSecurityToken = new JwtSecurityToken(bearerToken);
                foreach (var claim in jwtSecurityToken.Claims)
                {
                    if (claim.Type == ClaimTypes.NameIdentifier)
                    {
                        UserId = claim.Value;
                    }
                }
            }
            return UserId;
        }
    }
}
