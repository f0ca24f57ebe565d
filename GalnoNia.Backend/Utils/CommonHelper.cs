using Avalonia.Data.Converters;
using SharpCompress.Readers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Utils
{
    public class CommonHelper
    {
        /// <summary>
        /// Содеожит типы файлов в Dictionary вида FileExtension : ContentTypeValue
        /// </summary>
        public static Dictionary<string, string> ContentTypeMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".png"] = "image/png",
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".gif"] = "image/gif",
        };

        /// <summary>
        /// Распаковать RAR-архив и удалить его асинхронно
        /// </summary>
        /// <param name="pathToFolder">Путь до папки с распакованными файлами</param>
        /// <param name="pathToRar">Путь до RAR-файла</param>
        public static async Task UnRarFileAndRemoveTaskAsync(string pathToFolder, string pathToRar)
        {
            await Task.Run(() =>
            {
                using (Stream stream = File.OpenRead(pathToRar))
                {
                    var reader = SharpCompress.Readers.ReaderFactory.Open(stream);

                    while (reader.MoveToNextEntry())
                    {
                        if (!reader.Entry.IsDirectory)
                        {
                            reader.WriteEntryToDirectory(pathToFolder, new SharpCompress.Common.ExtractionOptions()
                            {
                                ExtractFullPath = true,
                                Overwrite = true
                            });
                        }
                    }
                }

                File.Delete(pathToRar);
            });
        }

        /// <summary>
        /// Создаём строку URL из базового URL + query-параметры
        /// </summary>
        /// <param name="requestUri">Базовый URL</param>
        /// <param name="queryStringParams">Query-параметры</param>
        public static string GetUriWithQueryString(string requestUri, Dictionary<string, string> queryStringParams)
        {
            var firstParamAdded = false;
            var builder = new StringBuilder();
            builder.Append(requestUri);

            foreach (var item in queryStringParams)
            {
                if (item.Value == null)
                {
                    continue;
                }

                var delimiter = firstParamAdded ? '&' : '?';
                builder.Append(delimiter);
                builder.Append(item.Key);
                builder.Append('=');
                builder.Append(item.Value);

                firstParamAdded = true;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Создать MD5 хэш из строки
        /// </summary>
        /// <param name="input">Строка</param>
        public static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                return Convert.ToHexString(hashBytes);
            }
        }

        /// <summary>
        /// Распарсить скорость интернета
        /// </summary>
        /// <param name="speed">Скорость (сырой вид)</param>
        public static string PrettifyDownloadSpeed(ulong speed)
            => BytesToString(speed) + "/s";

        /// <summary>
        /// Распарсить объём скачанных файлов
        /// </summary>
        /// <param name="diff">Входящие значения (сырой вид)</param>
        /// <returns></returns>
        public static string PrettifyDownloadDiff((ulong current, ulong total) diff)
            => BytesToString(diff.current) + " / " + BytesToString(diff.total);

        /// <summary>
        /// Перевести кол-во байт в читаемую строку
        /// </summary>
        /// <param name="bytes">Кол-во байт</param>
        public static string BytesToString(ulong bytes)
        {
            if (bytes > 1073741824)
            {
                return GetNormalFloatStringForBytes((float)bytes / 1073741824) + " gb";
            }

            if (bytes > 1048576)
            {
                return GetNormalFloatStringForBytes((float)bytes / 1048576) + " mb";
            }

            if (bytes > 1024)
            {
                return GetNormalFloatStringForBytes((float)bytes / 1024) + " kb";
            }

            return $"{bytes} b";
        }

        /// <summary>
        /// Метод для красивого выписывания цифр после точки
        /// </summary>
        /// <param name="data">Значение с плавающей точкой</param>
        private static string GetNormalFloatStringForBytes(float data)
        {
            int id = (int)Math.Truncate(data);
            switch (id.ToString().Length)
            {
                case 1:
                    return string.Format("{0:0.00}", data);
                case 2:
                    return string.Format("{0:0.0}", data);
                default:
                    return id.ToString();
            }
        }

        /// <summary>
        /// Получить платформу в строковой переменной
        /// </summary>
        public static string GetPlatformFolderName()
            => Native.Utils.PlatformUtils.GetPlatformType() switch
            {
                Native.DataHolders.PlatformType.Windows => "win",
                Native.DataHolders.PlatformType.Windows32 => "win32",
                Native.DataHolders.PlatformType.Linux => "linux",
                Native.DataHolders.PlatformType.LinuxArm64 => "linuxarm64",
                Native.DataHolders.PlatformType.MacOS => "mac",
                Native.DataHolders.PlatformType.MacOSArm64 => "macarm64",
                _ => "unknown",
            };

        /// <summary>
        /// Проверить корректность логина или имени пользователя
        /// </summary>
        /// <param name="value">Значение для проверки</param>
        public static bool ValidateLoginAndUsername(string value)
            => ValidateViaRegexLU(value);

        /// <summary>
        /// Используя регулярные выражения проверить данные для вхождениия/регистрации
        /// </summary>
        /// <param name="value">Значение для проверки</param>
        private static bool ValidateViaRegexLU(string value)
        {
            Regex lengthChecker = new Regex("^.{4,26}$");
            Regex correctnessChecker = new Regex("^[a-zA-Z0-9а-яА-Я]+([_ -]?[a-zA-Z0-9а-яА-Я])*$");

            return correctnessChecker.IsMatch(value)
                && lengthChecker.IsMatch(value);
        }

        /// <summary>
        /// Проверка корректности email
        /// </summary>
        /// <param name="email">Данные для проверки</param>
        public static bool ValidateEmail(string email)
        {
            var trimmedEmail = email.Trim();

            if (trimmedEmail.EndsWith("."))
            {
                return false;
            }

            try
            {
                var addr = new MailAddress(email);
                return addr.Address == trimmedEmail;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Используя регулярные выражения проверить данные для пароля
        /// </summary>
        /// <param name="value">Пароль для проверки</param>
        /// <returns>true если данные корректны</returns>
        public static bool ValidatePassword(string value)
            => ValidatePasswordInternal(value, out _);

        /// <summary>
        /// Проверка корректности пароля с выводом ошибки
        /// </summary>
        /// <param name="password">Пароль для проверки</param>
        /// <param name="ErrorMessage">Сообщение об ошибке</param>
        private static bool ValidatePasswordInternal(string password, out string ErrorMessage)
        {
            var input = password;
            ErrorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(input))
            {
                ErrorMessage = "Empty password";
                return false;
            }

            var hasNumber = new Regex(@"[0-9]+");
            var hasUpperChar = new Regex(@"[A-Z]+");
            var hasMiniMaxChars = new Regex(@"^.{8,22}$");
            var hasLowerChar = new Regex(@"[a-z]+");

            if (!hasLowerChar.IsMatch(input))
            {
                ErrorMessage = "Password should contain At least one lower case letter";
                return false;
            }
            else if (!hasUpperChar.IsMatch(input))
            {
                ErrorMessage = "Password should contain At least one upper case letter";
                return false;
            }
            else if (!hasMiniMaxChars.IsMatch(input))
            {
                ErrorMessage = "Password should not be less than 8 and greater than 22 characters";
                return false;
            }
            else if (!hasNumber.IsMatch(input))
            {
                ErrorMessage = "Password should contain At least one numeric value";
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
