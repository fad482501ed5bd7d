// Test certificate of the stand-in service, NOT a real one: a self-signed certificate for 127.0.0.1
// (and localhost), made for the tests with openssl because Mono has no CertificateRequest:
//   openssl req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -days 36500 -subj "/CN=127.0.0.1"
//     -addext "subjectAltName=IP:127.0.0.1,DNS:localhost"
//   openssl pkcs12 -export -inkey k.pem -in c.pem -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
// Clients trust it only through their own certificate check.
using System;
using System.Security.Cryptography.X509Certificates;

namespace FenroDorService
{
    internal static class TestCertificate
    {
        private const string PFX =
            "MIIJaQIBAzCCCS8GCSqGSIb3DQEHAaCCCSAEggkcMIIJGDCCA88GCSqGSIb3DQEHBqCCA8AwggO8AgEAMIIDtQYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIRLJ3Vi4EUnwCAggAgIIDiAEexcpQqivX+5ZCO5uVdkoK/8m6Z8FiLwS15jCbbF5NwJ5vISZamTRb" +
            "Iob85/xheSB73CUPFgH1uOrcTurHbNr+OigcFDV3TMd8IBx/N2K3LZc+gmr0+QcZzp7QrfsDC0V984vExvAhARHu55v9ttX7Vxpj" +
            "jPe/7lPimLPY/yNICiPDcn7t+XuCdNusFY7mArOyMUiBchTNy3qBRF5vGzSt0wYtcFqtV5Fd8iSDNHzX6jz4hTSfp2lF0jC24HVx" +
            "25NiZXzwHrhI8hscE/roK7Q4y/p+EZ/6FlczRYO2s3fBX1/W+gQh0bzQyhSJBPaw8ZejNQZJWNWrd8/aNYxLx11iMMK8T+U5snlG" +
            "6/fGs+Br2/LsYu2VAs2JGSQTNuZTo3LSxOyy8cEwWTQAy8RufPPLeTfi6M5nFL63eNopcRzpeMJpHBkD70isszwaBxDYf9Q8SNpz" +
            "PoSzGx9p/hHZtI3GGek0C/1zLwv24uesBGw9iamfE+O5ayH7lvKM/71G7qbIrTqvFRFBTEBITRh1+LW42XIGgvDMgda18JuDf2uH" +
            "kCuitKeW8gDDkpoG5B6vEKQLpn5kluKOBGkb54pt1uAEDJCKVlvQI2Nn9LDL9GBF0+XHX/Y71HR5kNvvr8C+ttQyWVCi9AGQ4ANM" +
            "7Sf7LZ4xj3/ORzLB6CCwxQ5oi0Xn0gmFIgUF6pvhhrJB4ntKgxL6w/dX+xdyG1SKufumu0sSA/4A80P0xAQuWd91ZFm9YluhQ89u" +
            "EJGffXhxxQnZwm3vuFQ5u5BeDAyxBMOEmyzpQNn4l1qg76U4+eEjji7RQaewXGMrge9HZ/0RsUduGBcnqBLBFAy539DVpQfNsHkl" +
            "5RfNc168t8BpgNVrpAuk9OHodEPdvZfDBgXedk0ivFHqIG0GfOewuXx2+wh8dxCmsSsJ9lgX4gSDNTgq4wvAmqc2ZzB2SiVEjKHI" +
            "aVcLnBuMbIc1PH1sXkGsog3y1IC3Qdk1GGL23iYgHS4xPcEcmb8gSCysgJX5LK4Tx+wLzUrWSXI3ngXU6uwv/Q5xJyXUr1Kk1lT6" +
            "1j0VRXZo+EXAHZtR7sO7lJK55p0adW5Go57VpAtUsYon41zEhDp4nnxQhEjIqbuUT0A82JGa5MG6jPjMY9SbhOVqHMuExs5XwMpn" +
            "dZf496/9PoZRN3c2sMolMwQZss/tk6MCngE8SDy9cwePzoGickAwggVBBgkqhkiG9w0BBwGgggUyBIIFLjCCBSowggUmBgsqhkiG" +
            "9w0BDAoBAqCCBO4wggTqMBwGCiqGSIb3DQEMAQMwDgQIspZQR269wNcCAggABIIEyOx0SRvRNIAdt41iVEtFpTFeyoD+3HEVHsPb" +
            "B52sl6FH93sD442IVqE6q7P9DW1HlFG9b33fORQxotJk/cSLcx1S3e9wq7DIbTXWwEAYNQNy1snmea4FbmOP+zhc0/jNMV6HyFYz" +
            "qeVFjcDYqyX+cn3royBOKpWh7sQbpZieukDIY1xFJyhbvemeONQ9yBmmRJGTwHT+bs/oH2gR64d+FyXMRGZwOfVH8QUXPdWcF24D" +
            "GugVJEjOFiFVJM+OKs6aVVCXQiMStOHy8fz0ZhIfTIk+rQ0xrqDCxo+xpNbmSUipod3tInApla+W9gVGPNrwzFyTe2xpb4TojcRP" +
            "99izxS/garMDqAn/kk8Dhcrtj0Bjokx3BTmEoar2/6ybk5VVt6Mpcgljq9jCvByye0c/+ctuXTc3WrLLRKGenPO5cH0rF+2gaexc" +
            "KKq93OdWBXSSxZ4yp4lI40uSgO0xQTgEGoj+PNRk/Bw7b4WeU3CCKIn41Gm4h5bBBBVR5vVviPbD2l/SfEddi3a8Qc40kDCcRNsy" +
            "Gbam7OcZA943yuiIG70XaRhvTlH7dWK2uGtKtnHEi9uEqe7v9A7DK5IE3OkpoQ+0zXtmuYTbePS80big8Ce55d4gvRkhqcKjPOLG" +
            "vlLiAFCdNniWCAtfmhsARsNIFgbnUfgefsALB4aOFI7VwSln2TQw0vw0z9yyLk64s5mNkJvyj6UWvOvkoWeH1bdo59SDkVDeVl8f" +
            "kDppOoL4b++3W9AZTMPG+huhrH8VXQAtiAhMHA3bkomlWD3Ui86/WoOcFpmhvGXNdb9sA8lHf2vVmnVHjLbP+AVsQtsWcLXCJXcy" +
            "LNG9cWgoY8VoCSFP+FenwmjD+QwQ4G8g79JGtHRmAS/fXD4q4DDM3alyFlGE5UINKT1L2SCUELmhQx5xtZjaxGb0bV/uXK1blAT0" +
            "GkGd08zS15b/3ranKlQ1B2eZQKDgWIPN8Fa0u44a9CsBHx/2rsAMBkgFRwORgSzkg1jDJhCOUlfZ9sRro2gt65YN3yDg2wDqmpjz" +
            "qIBJclwJ4xKxwc8n+XNlBGNTQepvexRFpsjZerZUNZt8TBKtvpvn91FWKrUONi/6Dw7wbkxlkeEEsO+44wZucTF508VtqEYZuLkV" +
            "38bl9/edZsnXpnUZOrCqanGiB7YhZb4yve9cTpCoSttiCP8BpZFG4tSCrH8awo7LnyPJ2Y/RA/Yc4Btb19s/2fNor76sxstMUhyL" +
            "GmO7yyMXBVp8s6i8TPch5Hsver66OpX2uO2m8kwNtb4kJJBUXeNbPLaIwCbLC4ks+LKSPNH8ZHFGY+k+g30Kd9jX+XRyXgBrRMng" +
            "FvyJaTsdBnPltRqTT5+bAmiP3WDgqgX0cdhcamr91+LJweSMCNlOZEb6pWwMS8vRQqyWwNJPD22gbX2wCnjyvQF9SxFH5qPFnKQd" +
            "UR4IAUFkYyvi9Goj6bmjRkt8rkAr9jwmQR9gWldJN2c5S1SvxFiJMho5Gz5aPAmlJar1Spt18dFD7zdwXUnCjS9TIoW9oDP8DUON" +
            "H+SLLFKOJXKpG75ohwoFvcXuXz8xIltBjAe+Jhwhdqn4/z46K1Dl5oV0DJQqWCYDFzgrjbdFBsqjkF1U5Jezqr5oSVC1ujNKPTEl" +
            "MCMGCSqGSIb3DQEJFTEWBBRHXSy3r7Kf4I7UDBXEBIcDhotBdTAxMCEwCQYFKw4DAhoFAAQUXYOqV6cn3471jW9LP8fjXlAE+7AE" +
            "CPZpxmC0uJdnAgIIAA==";

        public static X509Certificate2 Load()
        {
            return new X509Certificate2(Convert.FromBase64String(PFX), string.Empty, X509KeyStorageFlags.Exportable);
        }
    }
}
