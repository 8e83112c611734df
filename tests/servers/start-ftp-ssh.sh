#!/bin/bash
# Starts the FTP/FTPS (vsftpd) and SSH/SFTP/SCP (OpenSSH) servers that the publishing tests of
# 025 SyvaZa.Runtime use, on 127.0.0.1, with one test account. Idempotent: installs what is
# missing, keeps an existing account, key and certificate, and starts only daemons not yet
# listening. A second FTPS server speaks only TLS 1.0. Run as root. The tests read the same
# variables, with the same defaults:
#   NORVOFEN_TEST_FTP_PORT (2121), NORVOFEN_TEST_FTP_TLS10_PORT (2122), NORVOFEN_TEST_SSH_PORT (2222),
#   NORVOFEN_TEST_USER (norvofentest), NORVOFEN_TEST_PASSWORD (Norvofen-Test-1),
#   NORVOFEN_TEST_STATE (/var/lib/norvofen-test: certificate, host keys, the user's key id_ed25519).
set -e
FTP_PORT="${NORVOFEN_TEST_FTP_PORT:-2121}"
FTP_TLS10_PORT="${NORVOFEN_TEST_FTP_TLS10_PORT:-2122}"
SSH_PORT="${NORVOFEN_TEST_SSH_PORT:-2222}"
USER_NAME="${NORVOFEN_TEST_USER:-norvofentest}"
PASSWORD="${NORVOFEN_TEST_PASSWORD:-Norvofen-Test-1}"
STATE="${NORVOFEN_TEST_STATE:-/var/lib/norvofen-test}"

if ! command -v vsftpd >/dev/null 2>&1 || [ ! -x /usr/sbin/sshd ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends vsftpd openssh-server openssl >/dev/null
fi

mkdir -p "$STATE" /run/sshd /var/run/vsftpd/empty

if ! id "$USER_NAME" >/dev/null 2>&1; then
    useradd --create-home --shell /bin/sh "$USER_NAME"
fi
echo "$USER_NAME:$PASSWORD" | chpasswd
HOME_DIR="$(getent passwd "$USER_NAME" | cut -d: -f6)"
chmod 755 "$HOME_DIR"

# The user's key for public-key login, readable by the tests.
if [ ! -f "$STATE/id_ed25519" ]; then
    ssh-keygen -q -t ed25519 -N "" -f "$STATE/id_ed25519"
fi
mkdir -p "$HOME_DIR/.ssh"
cp "$STATE/id_ed25519.pub" "$HOME_DIR/.ssh/authorized_keys"
chown -R "$USER_NAME:" "$HOME_DIR/.ssh"
chmod 700 "$HOME_DIR/.ssh"
chmod 600 "$HOME_DIR/.ssh/authorized_keys"
chmod 644 "$STATE/id_ed25519"

# A self-signed certificate for 127.0.0.1, trusted by Mono for the FTPS test.
if [ ! -f "$STATE/ftps.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" \
        -addext "subjectAltName=IP:127.0.0.1" -keyout "$STATE/ftps.key" -out "$STATE/ftps.pem" 2>/dev/null
fi
cert-sync --quiet --user "$STATE/ftps.pem" >/dev/null 2>&1 || cert-sync --user "$STATE/ftps.pem" >/dev/null

listening() {
    ss -ltn 2>/dev/null | grep -q "127.0.0.1:$1 " || (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null
}

if ! listening "$FTP_PORT"; then
    cat > "$STATE/vsftpd.conf" <<CONF
listen=YES
listen_address=127.0.0.1
listen_port=$FTP_PORT
background=YES
anonymous_enable=NO
local_enable=YES
write_enable=YES
local_umask=022
pam_service_name=vsftpd
secure_chroot_dir=/var/run/vsftpd/empty
connect_from_port_20=NO
pasv_enable=YES
pasv_address=127.0.0.1
pasv_min_port=30000
pasv_max_port=30100
ssl_enable=YES
allow_anon_ssl=NO
force_local_logins_ssl=NO
force_local_data_ssl=NO
require_ssl_reuse=NO
rsa_cert_file=$STATE/ftps.pem
rsa_private_key_file=$STATE/ftps.key
CONF
    vsftpd "$STATE/vsftpd.conf"
fi

if ! listening "$FTP_TLS10_PORT"; then
    cat > "$STATE/openssl-tls10.cnf" <<CONF
openssl_conf = default_conf
[default_conf]
ssl_conf = ssl_sect
[ssl_sect]
system_default = tls10
[tls10]
MinProtocol = TLSv1
MaxProtocol = TLSv1
CipherString = DEFAULT@SECLEVEL=0
CONF
    sed -e "s/^listen_port=.*/listen_port=$FTP_TLS10_PORT/" -e "s/^pasv_min_port=.*/pasv_min_port=30200/" \
        -e "s/^pasv_max_port=.*/pasv_max_port=30300/" "$STATE/vsftpd.conf" > "$STATE/vsftpd-tls10.conf"
    echo "ssl_ciphers=DEFAULT@SECLEVEL=0" >> "$STATE/vsftpd-tls10.conf"
    OPENSSL_CONF="$STATE/openssl-tls10.cnf" vsftpd "$STATE/vsftpd-tls10.conf"
fi

if ! listening "$SSH_PORT"; then
    for type in ed25519 rsa; do
        [ -f "$STATE/ssh_host_${type}_key" ] || ssh-keygen -q -t "$type" -N "" -f "$STATE/ssh_host_${type}_key"
    done
    cat > "$STATE/sshd_config" <<CONF
ListenAddress 127.0.0.1:$SSH_PORT
HostKey $STATE/ssh_host_ed25519_key
HostKey $STATE/ssh_host_rsa_key
PidFile $STATE/sshd.pid
PasswordAuthentication yes
KbdInteractiveAuthentication yes
PubkeyAuthentication yes
UsePAM yes
AllowUsers $USER_NAME
Subsystem sftp internal-sftp
CONF
    /usr/sbin/sshd -f "$STATE/sshd_config"
fi

for port in "$FTP_PORT" "$FTP_TLS10_PORT" "$SSH_PORT"; do
    tries=0
    until listening "$port"; do
        tries=$((tries + 1))
        [ "$tries" -lt 50 ] || { echo "no server on 127.0.0.1:$port" >&2; exit 1; }
        sleep 0.1
    done
done
echo "FTP/FTPS on 127.0.0.1:$FTP_PORT (TLS 1.0 only: $FTP_TLS10_PORT), SSH/SFTP/SCP on 127.0.0.1:$SSH_PORT, user $USER_NAME, home $HOME_DIR"
